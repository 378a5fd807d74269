using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using ZalveLia.Acf.Core.Authoring;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using SELDALOR.ShellInterop;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.Shell.CmdPackage {
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    /// </summary>
    /// <remarks>
    /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </remarks>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("VSPackage.ctmenu", 2)] //Required for exposing the VSPackage.ctmenu resource <-- this is an MPF requirement
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideProfileAttribute(typeof (CCWPreferencesDialog), "CCWApp", "CCWPreferences", 1000, 1001, true)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")] // UICONTEXT_NotBuildingAndNotDebugging			
    [Guid(GuidList.guidCCW_Shell_CmdPackagePkgString)]
    [ProvideOptionPage(typeof (CCWPreferencesDialog), "CCWApp", "CCWPreferences", 1000, 1001, true)]
#pragma warning disable 3003
    public sealed class CCW_Shell_CmdPackagePackage : Package, IVsShellPropertyEvents, IVsSolutionEvents,
        Microsoft.VisualStudio.Shell.Interop.IVsSolutionLoadEvents
#pragma warning restore 3003
    {
        /// <summary>
        /// Internal hosts the page in a shell document window; External hands it to the system
        /// default handler.
        /// </summary>
        private enum WebBrowserMode { Internal = 0, External = 1};

        /// <summary>
        /// This matches the signature of RenameSolution.
        /// </summary>
        private delegate bool SolutionFolderRenamer(DirectoryInfo di, string newPath);

        #region constants
        // VS title text
        private const string CCWTitleText = "Connected Components Workbench";

        // VS profile mode names
        private const string DESIGN_MODE = "Design";

        // VS Command name
        private const string ADDIN_USERMANUAL_RELOAD_COMMAND = "SELDALOR.UserManualAddin.Connect.ConnectUserManualsReload";

        // Generate fully qualified path for the sample project folder
        private const string SampleProjectDefaultPath = @"\CCW\Samples\Fenlevio Automation\Sample Projects";
        
        // Generate fully qualified path for the sample code folder
        private const string SampleodeDefaultPath = @"\CCW\Samples";

        /// <summary>
        /// This is the document-window dock type value, kept as a named constant.
        /// </summary>
        private const int FRAME_DOCKTYPE_MDI = 2;
        public const string HelpDirectory = @"\Rockwell\Help";

        public const string RevisionFolder = @"Revisions";   

        #region Online Link constants

        private const string sUrlAcceleratorToolkits = @"http://www.vendor.example/products/accelerator-toolkit.page";
        private const string sUrlSampleCode = @"http://www.vendor.example/go/samplecode/";
        private const string sUrlKnowledgebase = @"https://support.vendor.example/";
        private const string sUrlUserForum = @"http://forums.vendor.example/summary";
        private const string sUrlDownloadCenter = @"http://www.vendor.example/support/downloads.page?";
        private const string sUrlQuestionOnCCW = @"https://support.vendor.example/app/ask?p=1761";
        private const string sUrlQuestionOnM800 = @"https://support.vendor.example/app/ask?p=50,1449,1761";
        private const string sUrlQuestionOnPVC = @"https://support.vendor.example/app/ask?p=27,623";
        private const string sUrlQuestionOnLowDrives = @"https://support.vendor.example/app/ask?p=1437,127";
        private const string sUrlQuestionOnMedDrives = @"https://support.vendor.example/app/ask?p=1437,256";
        #endregion
        #endregion

        private static global::SELDALOR.Logger.CCWLogger logger_ = global::SELDALOR.Logger.CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private uint shellCookie = 0;
        private uint m_uSolutionEventCookie = 0;
        private DTE m_ApplicationObject;
        private CommandEvents m_cmdEvents;
        private CommandEvents m_importExportSettingEvents;
        private ArrayList m_mdiFrames;
        private IVsWindowFrame m_mdiFrameOnShown;

        #region review for deletion
        private bool m_bIsNewSolution;
        private bool m_bWasSolutionSaved;
        private string m_ProjectDirectory;
        private bool m_deleteSolution;
        private string m_solutionDirectory;
        private string m_solutionFullName;
        private string m_solutionFullNameOnClose;
        private FeatureMatrix m_localFeatureMatrix;
        private NativeWindowListener m_WindowListener;
        #endregion

        private IAcfSolution m_Solution;

        private Window ProjectOrganizerWindow
        {
            get
            {
                if (this.m_ApplicationObject != null)
                {
                    return this.m_ApplicationObject.Windows.Item("{e8c766a4-a108-45ba-9eef-d893af7d438f}");
                }
                return null;
            }
        }

        private Window DeviceToolboxWindow
        {
            get
            {
                if (this.m_ApplicationObject != null)
                {
                    return this.m_ApplicationObject.Windows.Item("{FAB60FFE-85D2-458A-A6F1-4AE737557552}");
                }
                return null;
            }
        }

        private Window DiagnosticsToolWindow
        {
            get
            {
                if (this.m_ApplicationObject == null)
                {
                    return null;
                }
                return this.m_ApplicationObject.Windows.Item("{7B6A0CAF-5DD6-4449-AE6D-254F60964770}");
            }
        }

        private bool IsDesignMode
        {
            get
            {
                return !SolutionItemsUtil.IsDebugging();
            }
        }

        /// <summary>
        /// This captures the context of the thread that constructs the package. CloseSolutionAsync
        /// posts to it.
        /// </summary>
        private SynchronizationContext uiContext = SynchronizationContext.Current;
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public CCW_Shell_CmdPackagePackage()
        {
            // This only stores a delegate. GetDialogPage runs when it is invoked, so no service is
            // needed at construction.
            CCWPreferencesDialogUtility.GetPreferencesDialog =
                () => (CCWPreferencesDialog)GetDialogPage(typeof(CCWPreferencesDialog));
            this.m_bIsNewSolution = false;
            this.m_bWasSolutionSaved = false;
            this.m_solutionDirectory = string.Empty;
            this.m_solutionFullName = string.Empty;
            this.m_solutionFullNameOnClose = string.Empty;
            this.m_deleteSolution = false;
            this.m_ProjectDirectory = string.Empty;
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        #region Package Members

        /// <summary>
        /// This method is called when the package is being loaded. It is used to 
        /// initialize the menu commands and default settings, and sets up the event hooks.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu command service, no commands are added, but event hooks below are
            // still set up.
            if (null != mcs)
            {

                #region File Command Handlers

                // Create the command for the File->New->Project  menu item.
                CommandID menuCommandID = new CommandID(GuidList.guidCCW_Shell_FileMenuCmdSet, (int)PkgCmdIDList.cmdCCW_FileNewCCWProject);
                // The File menu and the standard toolbar share the same callbacks and status
                // handlers, so both entry points behave the same.
                OleMenuCommand menuItem = new OleMenuCommand(FileNewCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QueryFileNewOpen);
                mcs.AddCommand(menuItem);

                // Create the command for the File->Open   menu item.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_FileMenuCmdSet, (int)PkgCmdIDList.cmdCCW_FileOpenCCWProject);
                menuItem = new OleMenuCommand(FileOpenCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QueryFileNewOpen);
                mcs.AddCommand(menuItem);

                // Create the command for the File->Close  menu item.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_FileMenuCmdSet, (int)PkgCmdIDList.cmdCCW_FileCloseCCWProject);
                menuItem = new OleMenuCommand(FileCloseCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QueryFileClose);
                mcs.AddCommand(menuItem);

                // Create the command for the File->Save  menu item.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_FileSaveCmdSet, (int)PkgCmdIDList.cmdCCW_FileSaveCCWProject);
                menuItem = new OleMenuCommand(FileSaveCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QuerySaveButtonStatus);
                mcs.AddCommand(menuItem);

                // Create the command for the Standard Toolbar:File:New->Project  toolbar menu.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_StandardToolbarCmdSet, (int)PkgCmdIDList.cmdCCW_StandardToolbarFileNewCCWProject);
                menuItem = new OleMenuCommand(FileNewCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QueryFileNewOpen);
                mcs.AddCommand(menuItem);

                // Create the command for the Standard Toolbar:File:Open   toolbar menu.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_StandardToolbarCmdSet, (int)PkgCmdIDList.cmdCCW_StandardToolbarFileOpenCCWProject);
                menuItem = new OleMenuCommand(FileOpenCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QueryFileNewOpen);
                mcs.AddCommand(menuItem);

                // Create the command for the Standard Toolbar:File:Save toolbar menu.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_StandardToolbarCmdSet, (int)PkgCmdIDList.cmdCCW_StandardToolbarFileSaveCCWProject);
                menuItem = new OleMenuCommand(FileSaveCallback, menuCommandID);
                menuItem.BeforeQueryStatus += new System.EventHandler(QuerySaveButtonStatus);
                mcs.AddCommand(menuItem);
                #endregion

                #region Node Commissioning Command Handler
                // Create the command for the Tool->Node Commissioning  menu item.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_DeviceNetNodeCommissioningCmdSet, (int)PkgCmdIDList.cmdNodeCommissioning);
                menuItem = new OleMenuCommand(RunNodeCommProcess, menuCommandID);
                mcs.AddCommand(menuItem);

                #endregion

                #region SDCardUtility Command Handler
                // Create the command for the Tool->SD Card Utility  menu item.
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SdCardUtilityCmdSet, (int)PkgCmdIDList.cmdSdCardUtility);
                menuItem = new OleMenuCommand(RunSdCardUtilityProcess, menuCommandID);
                mcs.AddCommand(menuItem);

                #endregion

                #region ReleaseNotes Command Handlers
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_ReleaseNotesCmdSet, (int)PkgCmdIDList.cmdCCW_ReleaseNotes);
                MenuCommand releaseNotesMenuItem = new MenuCommand(this.ReleaseNotesCallback, menuCommandID);
                mcs.AddCommand(releaseNotesMenuItem);
                #endregion

                #region Help Menu Command(s) Handlers
                // Open the CCW Accelerator Toolkit web site
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_ToolkitSampleCmdSet,
                                              (int)PkgCmdIDList.cmdToolkitSampleAccessToolkit);
                MenuCommand toolkitMenu = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(toolkitMenu);
                #endregion

                #region UserDocs: Sample Code Command Handlers
                // Create the command for the UserDocs Sample Code Menu item.
                // Support and Community
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SampleCodeCMDSet, (int)PkgCmdIDList.cmdSampleCodeSampleCode);
                MenuCommand sampleCodeMenu = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(sampleCodeMenu);

                // Support and Community, open sample code link in the Windows explorer
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SampleCodeCMDSet, (int)PkgCmdIDList.cmdLocalSampleCode);
                OleMenuCommand localSampleCodeMenu = new OleMenuCommand(this.SampleCodeLocalFolderCallback, menuCommandID);
                mcs.AddCommand(localSampleCodeMenu);
                #endregion

                #region CCW Support and Community Command Handlers
                // Create the command for the CCW Support and Community Accelerator Toolkit Menu item.
                // Knowledgebase
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_HelpSupportCmdSet,
                                              (int)PkgCmdIDList.cmdSupportandCommunityKnowledgebase);
                MenuCommand helpSupportKnowledgebaseMenu = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(helpSupportKnowledgebaseMenu);

                // User Forums
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_HelpSupportCmdSet,
                                              (int)PkgCmdIDList.cmdSupportandCommunityUserForums);
                MenuCommand helpSupportUserForumsMenu = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(helpSupportUserForumsMenu);

                // Downloads
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_HelpSupportCmdSet,
                                              (int)PkgCmdIDList.cmdSupportandCommunityDownloadCenter);
                MenuCommand helpSupportDownloadsMenu = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(helpSupportDownloadsMenu);
                #endregion

                #region Ask a Question Command Handlers
                // Create the command for the Ask a Question Menu item.
                // CCW
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SubmitQuestionCmdSet,
                                              (int)PkgCmdIDList.cmdAskQuestion_CCW);
                MenuCommand askQuestionkMenu_CCW = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(askQuestionkMenu_CCW);

                // Micro800
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SubmitQuestionCmdSet,
                                              (int)PkgCmdIDList.cmdAskQuestion_M800);
                MenuCommand askQuestionkMenu_M800 = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(askQuestionkMenu_M800);

                // PVC
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SubmitQuestionCmdSet,
                                              (int)PkgCmdIDList.cmdAskQuestion_PVC);
                MenuCommand askQuestionkMenu_PVC = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(askQuestionkMenu_PVC);

                // 20G/PF70/PF523
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SubmitQuestionCmdSet,
                                              (int)PkgCmdIDList.cmdAskQuestion_LowVDrives);
                MenuCommand askQuestionkMenu_LowVDrives = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(askQuestionkMenu_LowVDrives);

                // 40G/525/753
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_SubmitQuestionCmdSet,
                                              (int)PkgCmdIDList.cmdAskQuestion_MedVDrives);
                MenuCommand askQuestionkMenu_MedVDrives = new MenuCommand(OnWebLinkClicked, menuCommandID);
                mcs.AddCommand(askQuestionkMenu_MedVDrives);
                #endregion

                #region Recent Project Command Handler

                // Open Recent CCW Project
                menuCommandID = new CommandID(GuidList.guidCCW_Shell_FileRecentProjectsCmdSet,
                                              (int)PkgCmdIDList.cmdRecentProject);
                OleMenuCommand recentMenuItem = new OleMenuCommand(SampleProjectOpenCallback, menuCommandID);
                recentMenuItem.BeforeQueryStatus += new System.EventHandler(QuerySampleProjectOpen);
                mcs.AddCommand(recentMenuItem);

                // The recent-project menu is built after all fixed commands are added.
                MRUItemsUtil.InitMRUMenu(mcs);
                #endregion
           }

            IVsShell shellService = this.GetService(typeof(SVsShell)) as IVsShell;
			if (shellService != null)
			{
				// A failed advise throws, which stops package initialization at this point.
				ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this, out this.shellCookie));
			}
            this.m_ApplicationObject = null;
            m_cmdEvents = null;
            m_importExportSettingEvents = null;

            RegisterPriorityCommandTarget();

            // The solution service is used without a null check. The cookie is kept in
            // m_uSolutionEventCookie.
            IVsSolution solutionService = GetGlobalService(typeof(IVsSolution)) as IVsSolution;
            solutionService.AdviseSolutionEvents(this, out m_uSolutionEventCookie);

            object zombie;
            if (shellService != null && ErrorHandler.Succeeded(shellService.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie)) && zombie is bool && !(bool)zombie)
            {
                OnShellPropertyChange((int)__VSSPROPID.VSSPROPID_Zombie, false);
            }
        }
        #endregion

        #region IVsShellPropertyEvents Members

        /// <summary>
        /// The shell leaves its zombie state once it is fully loaded: DTE is then available, so the
        /// exit and settings command events, the main window listener, the feature matrix and the
        /// design profile are set up here, once.
        /// </summary>
        public int OnShellPropertyChange(int propid, object var)
        {
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid && !(bool)var)
            {
                IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;
                if (shellService != null)
                {
                    ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(this.shellCookie));
                    this.shellCookie = 0;
                }
                this.m_ApplicationObject = GetService(typeof(DTE)) as DTE;
                if (this.m_ApplicationObject != null)
                {
                    m_cmdEvents = this.m_ApplicationObject.Events.get_CommandEvents(typeof(VSConstants.VSStd97CmdID).GUID.ToString("B"), (int)VSConstants.VSStd97CmdID.Exit);
                    m_cmdEvents.BeforeExecute += CaptureExitEvents_BeforeExecute;
                    Command settingsCmd = this.m_ApplicationObject.Commands.Item("Tools.ImportandExportSettings", -1);
                    m_importExportSettingEvents = this.m_ApplicationObject.Events.get_CommandEvents(settingsCmd.Guid, settingsCmd.ID);
                    m_importExportSettingEvents.AfterExecute += CaptureImportandExportSettingsEvents_AfterExecute;
                    m_WindowListener = new NativeWindowListener(this.m_ApplicationObject.MainWindow.HWnd);
                    InitializeFeatureMatrix();
                    if (IsDesignMode)
                    {
                        ApplyDesignProfile();
                    }
                }
            }
            return VSConstants.S_OK;
        }
        #endregion


        /// <summary>
        /// Enables the command only when a solution is open.
        /// </summary>
        private void QuerySolutionIsOpen(object sender, System.EventArgs e)
        {
            var cmd = sender as OleMenuCommand;
            // The command starts enabled and each failed check disables it. With no DTE, or no
            // open solution, it stays disabled.
            cmd.Enabled = true;

            if (this.m_ApplicationObject == null)
            {
                cmd.Enabled = false;
                return;
            }

            if (!this.m_ApplicationObject.Solution.IsOpen)
                cmd.Enabled = false;

        }


        /// <summary>
        /// Disable/Enable save button in VS system
        /// </summary>
        private void QuerySaveButtonStatus(object sender, System.EventArgs e)
        {
            var cmd = sender as OleMenuCommand;
            cmd.Enabled = true;

            if (this.m_ApplicationObject == null)
            {
                cmd.Enabled = false;
                return;
            }

            if (!this.m_ApplicationObject.Solution.IsOpen)
            {
                cmd.Enabled = false;
                return;
            }

            object test = GetGlobalService(typeof(TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.IRmdStatusQuerierService));
            var rmdProvider = test as TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.IRmdStatusQuerierService;
            if (rmdProvider != null)
            {
                // When the status service is present, saving is blocked while test logic runs.
                // Without the service, the earlier checks alone decide.
                cmd.Enabled = !rmdProvider.IsInTestLogic();
            }
        }

        /// <summary>
        /// All project systems
        /// </summary>
        private void QueryFileNewOpen(object sender, System.EventArgs e)
        {
            var cmd = sender as OleMenuCommand;
            if (cmd != null)
            {
                // New and Open are disabled while building, debugging or downloading.
                cmd.Enabled = !(TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsBuildingContext() ||
                                TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsDebugging() ||
                                TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsDownloading());
            }
        }

        /// <summary>
        /// Query File->Close menu status logic
        /// </summary>
        private void QueryFileClose(object sender, System.EventArgs e)
        {
            var cmd = sender as OleMenuCommand;
            if (cmd != null)
            {
                if (this.m_ApplicationObject == null || !this.m_ApplicationObject.Solution.IsOpen)
                {
                    cmd.Enabled = false;
                    return;
                }
                // Unlike New and Open, Close stays available while debugging. It is blocked only
                // while building or downloading.
                cmd.Enabled = !(TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsBuildingContext() ||                                TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsDownloading());
            }
        }

        /// <summary>
        /// Query File->Recent Projects menu command
        /// </summary>
        private void QuerySampleProjectOpen(object sender, System.EventArgs e)
        {
            OleMenuCommand cmd = sender as OleMenuCommand;
            if (cmd == null)
            {
                return;
            }

            // The sample and recent project command follows the same rule as New and Open.
            cmd.Enabled = !(TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsBuildingContext() ||
                                TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsDebugging() ||
                                TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsDownloading());
        }

        /// <summary>
        /// Invoked when Recently Used Projects list is loaded
        /// </summary>
        private void OnRecentProjQueryStatus(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Invoked when one of the Recently Used Projects is clicked
        /// </summary>
        private void OnRecentProjExec(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// This callback handles the Toolkit web page opening
        /// </summary>
        private void OnWebLinkClicked(object sender, System.EventArgs e)
        {
            var url = "";
            var cmd = sender as MenuCommand;

            if (cmd == null)
            {
                return;
            }

            // CCW Accelerator Toolkit
            if ((cmd.CommandID.Guid == GuidList.guidCCW_Shell_ToolkitSampleCmdSet) && (cmd.CommandID.ID == (int)PkgCmdIDList.cmdToolkitSampleAccessToolkit))
            {
                url = sUrlAcceleratorToolkits;
            }

            // User Doc: Sample Code Command
            if (cmd.CommandID.Guid == GuidList.guidCCW_Shell_SampleCodeCMDSet)
            {
                // CCW Sample Code
                if (cmd.CommandID.ID == (int)PkgCmdIDList.cmdSampleCodeSampleCode) // WebLinkSampleCode = 273
                {
                    url = sUrlSampleCode;
                }
            }

            // Help Menu: Support and Community
            else if (cmd.CommandID.Guid == GuidList.guidCCW_Shell_HelpSupportCmdSet)
            {
                switch (cmd.CommandID.ID)
                {
                    // Support and Community, Knowledgebase web link
                    case (int)PkgCmdIDList.cmdSupportandCommunityKnowledgebase: // WebLinkKnowledgebase = 512
                        url = sUrlKnowledgebase;
                        break;

                    // Support and Community, User Forums
                    case (int)PkgCmdIDList.cmdSupportandCommunityUserForums:
                        url = sUrlUserForum;
                        break;

                    // Support and Community, Downloads
                    case (int)PkgCmdIDList.cmdSupportandCommunityDownloadCenter:
                        url = sUrlDownloadCenter;
                        break;
                }
            }

            // Help Menu: Submit Questions
            else if (cmd.CommandID.Guid == GuidList.guidCCW_Shell_SubmitQuestionCmdSet)
            {
                switch (cmd.CommandID.ID)
                {
                    // CCW
                    case (int)PkgCmdIDList.cmdAskQuestion_CCW: // CCW = 768
                        url = sUrlQuestionOnCCW;
                        break;

                    // Micro800
                    case (int)PkgCmdIDList.cmdAskQuestion_M800:
                        url = sUrlQuestionOnM800;
                        break;

                    // PVC
                    case (int)PkgCmdIDList.cmdAskQuestion_PVC:
                        url = sUrlQuestionOnPVC;
                        break;

                    // 20G/PF70/PF523
                    case (int)PkgCmdIDList.cmdAskQuestion_LowVDrives:
                        url = sUrlQuestionOnLowDrives;
                        break;

                    // 40G/525/753
                    case (int)PkgCmdIDList.cmdAskQuestion_MedVDrives:
                        url = sUrlQuestionOnMedDrives;
                        break;
                }
            }
            // Every link opens in the external browser through Process.Start.
            ShowWebPage(url, WebBrowserMode.External);
        }


        /// <summary>
        /// Shows a web page inside of Visual Studio (Internal) or a browser tab (External)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="mode"></param>
        private void ShowWebPage(string url, WebBrowserMode mode)
        {
            // An empty URL, which OnWebLinkClicked produces for any command ID it does not map,
            // does nothing. A malformed string is also ignored without a message.
            if (string.IsNullOrEmpty(url) || !Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
            {
                return;
            }

            if (mode == WebBrowserMode.Internal)
            {
                try
                {
                    var webBrowserService = GetService(typeof(SVsWebBrowsingService)) as IVsWebBrowsingService;

                    Guid webBrowserGuid = Guid.Empty;
                    IVsWindowFrame webBrowserWindowFrame;
                    IVsWebBrowser vsWebBrowser;
                    // These browser creation flags are passed to the shell as they are.
                    var flags = 1169u;

                    // Create WebBrowser and show it
                    webBrowserService.CreateWebBrowser(flags,
                        ref webBrowserGuid,
                        "",
                        url,
                        null ,
                        out vsWebBrowser,
                        out webBrowserWindowFrame);

                    // Force web browser to Document mode
                    webBrowserWindowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_FrameMode,
                        VSFRAMEMODE.VSFM_MdiChild);

                    // Maximize Window
                    webBrowserWindowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_WindowState,
                        VSWINDOWSTATE.VSWS_Maximized);
                    ErrorHandler.ThrowOnFailure(webBrowserWindowFrame.Show());
                }
                catch (Exception e)
                {
                    logger_.ErrorFormat("ShowWebPage exception occurs: {0}", e);
                    // Errors from the internal browser are logged and rethrown to the menu
                    // command's caller.
                    throw;
                }
            }
            else // External
            {

                try
                {
                    System.Diagnostics.Process.Start(url);
                }
                catch (System.ComponentModel.Win32Exception win32Ex)
                {
                    // Only "file not found" (2) and "access denied" (5) are shown to the user.
                    // Every other Win32 error is logged and rethrown.
                    if (win32Ex.NativeErrorCode == 2) // ERROR_FILE_NOT_FOUND
                    {
                        System.Windows.Forms.MessageBox.Show(win32Ex.Message + " " + url + ".", CCWTitleText,
                                                             MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else if (win32Ex.NativeErrorCode == 5)  // access denied
                    {
                        System.Windows.Forms.MessageBox.Show(String.Format(SELDALOR.Core.Globalization.ShellRes.
                            CmdPackageNoPermissionReadFileMessage, win32Ex.Message, url ), CCWTitleText,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        logger_.ErrorFormat("ShowWebPage Win32 exception occurs: {0}", win32Ex);
                        throw;
                    }
                }
                catch (Exception e)
                {
                    logger_.ErrorFormat("ShowWebPage exception occurs: {0}", e);
                    throw;
                }
            }
        }
        /// <summary>
        /// Show the release notes in the external browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReleaseNotesCallback(object sender, System.EventArgs e)
        {
                // The default is the common Program Files folder plus HelpDirectory. A
                // CCWINSTALLDIR value under the registry key overrides it.
                object reimageFolder = @Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + CCW_Shell_CmdPackagePackage.HelpDirectory;
                using (RegistryKey ccwReimageFolder = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Fenlevio Automation\Common\Help", false))
                {
                    if (ccwReimageFolder != null)
                    {
                        // GetValue returns the current default when the value is missing, so
                        // reimageFolder is never replaced by null here.
                        reimageFolder = ccwReimageFolder.GetValue("CCWINSTALLDIR", reimageFolder);
                    }
                }

                string fileName = reimageFolder.ToString();
                if (!String.IsNullOrEmpty(fileName))
                {
                    fileName = System.IO.Path.Combine(fileName, "CCW_Release_Notes.htm");
                    // Uri turns the local path into a file: URI, so AbsoluteUri passes the
                    // well-formed check in ShowWebPage.
                    var sReleaseNotesUri = new Uri(fileName);
                    ShowWebPage(sReleaseNotesUri.AbsoluteUri, WebBrowserMode.External);
                }
        }

        /// <summary>
        /// Prompts for solution save if necessary before CCW application termination.
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="id"></param>
        /// <param name="customIn"></param>
        /// <param name="customOut"></param>
        /// <param name="cancelDefault"></param>
        private void CaptureExitEvents_BeforeExecute(string guid, int id, object customIn, object customOut, ref bool cancelDefault)
        {
            // Another handler already cancelled the command, so nothing is prompted.
            if (cancelDefault) { return; }                      // Default action has been cancelled so bail

            if (TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsSolutionOpen())
            {
                int hr = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.CloseSolutionPromptSaveIfDirty();
                // E_ABORT means the user cancelled the save prompt. Setting cancelDefault stops
                // the command, which keeps the application open.
                if (hr == VSConstants.E_ABORT)
                {
                    // We need to cancel the default action (close)
                    cancelDefault = true;
                    return;
                }
                else if (hr != VSConstants.S_OK)
                {
                    logger_.ErrorFormat("Not able to close solution, VSConstants value :{0}", hr.ToString());
                    System.Windows.Forms.MessageBox.Show(SELDALOR.Core.Globalization.ShellRes.CmdPackageFailedToCloseProjectMessage,
                                                            CCWTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else // no project opened
            {
                // With no solution open, the key tool windows are just brought forward.
                ActivateDeviceAndPOWindow();
            }

        }

        /// <summary>
        /// Invoked after exported settings/profile/addin/user manual
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="id"></param>
        /// <param name="customIn"></param>
        /// <param name="customOut"></param>
        private void CaptureImportandExportSettingsEvents_AfterExecute(string guid,
            int id, object customIn, object customOut)
        {
            // Reload user manuals
            var reloadCmd = this.m_ApplicationObject.Commands.Item(ADDIN_USERMANUAL_RELOAD_COMMAND, -1);
            if (reloadCmd != null)
            {
                object ignored1 = null, ignored2 = null;
                this.m_ApplicationObject.Commands.Raise(reloadCmd.Guid, reloadCmd.ID, ref ignored1, ref ignored2);
            }

            // Refresh the state of our button images
            var test6 = GetGlobalService(typeof(TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.IRmdStatusQuerierService));
            var rmdProvider = test6 as TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.IRmdStatusQuerierService;
            if (rmdProvider != null)
            {
                rmdProvider.RefreshButtonIcons();
            }
        }

       /// <summary>
        /// Applies an existing profile.
        /// </summary>
        private void ApplyDesignProfile()
        {
            WindowConfigurations windowConfigurations = m_ApplicationObject.WindowConfigurations;
            if (windowConfigurations != null)
            {
                foreach (WindowConfiguration configuration in windowConfigurations)
                {
                    // Only a configuration named exactly "Design" is applied, using ordinal and
                    // case-sensitive comparison.
                    if (string.Equals(configuration.Name, DESIGN_MODE, StringComparison.Ordinal))
                    {
                        configuration.Apply();
                    }
                }
            }
           
        }


        /// <summary>
        /// This function is used to retrieve the name of the solution and set it
        /// as the title of the main window, so that it is possible to override the
        /// VSpackage default name in titlebar.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security",
            "CA2122:Do not indirectly expose methods with link demands",
            Justification="Microsoft bug on conflict between CA2122 and CA2135")]
        [SecurityCritical]
        private void RefreshShellTitle()
        {
            string sln = null;
            var solutionService = GetService(typeof(SVsSolution)) as IVsSolution;

            if (solutionService != null)
            {
                object val;
                solutionService.GetProperty((int)__VSPROPID.VSPROPID_SolutionBaseName, out val);
                sln = val as string;
            }

            // An empty base name gives just the product name. For example, "Tank" gives "Tank -
            // Connected Components Workbench".
            string title = string.IsNullOrEmpty(sln) ? "" : sln + " - ";
            title += CCWTitleText;

            System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
            if (p != null)
            {
                // The title is set on the process main window through Win32, after the shell has
                // set its own title text.
                SetWindowText(p.MainWindowHandle, title);
            }
        }


        /// <summary>
        /// SetWindowText is the Win32 call used by RefreshShellTitle. Its return value is ignored
        /// there.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowText")]
        private static extern int SetWindowText(IntPtr hWnd, string text);

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void FileNewCallback(object sender, System.EventArgs e)
        {

            try
            {
                // Must close currently opened solution, or OpenSolution will fail
                bool proceed = CloseSolutionIfOpen();
                if (proceed == false)
                {
                    return;
                }

                string newSolutionParentFolder;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    var defaultPath = (string)key.GetValue("DefaultNewProjectLocation");
                    // A missing or empty registry value falls back to Documents\CCW.
                    if (string.IsNullOrEmpty(defaultPath))
                    {
                        defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\CCW";
                    }
                    newSolutionParentFolder = defaultPath;
                }
                
                // The first ProjectN folder that does not exist is chosen. For example, if
                // Project1 and Project2 exist, Project3 is created.
                int i = 1;
                string solutionPath;
                string solutionName;

                while (true)
                {
                    solutionPath = string.Empty;
                    solutionName = "Project" + i.ToString();
                    if (solutionPath != null && solutionName != null)
                    {
                        solutionPath = System.IO.Path.Combine(newSolutionParentFolder, solutionName);
                    }
                    else
                    {
                        logger_.Error("CCW.Shell.CmdPackage.FileNewCallback: Error with solution Path or solution Name");
                    }

                    if (!Directory.Exists(solutionPath))
                    {
                        // Creating the directory here reserves the name before CreateSolution
                        // runs, and the loop ends on the first free name.
                        Directory.CreateDirectory(solutionPath);
                        break;
                    }
                    i++;
                }
                SolutionItemsUtil.CreateSolution(solutionPath, solutionName, 0);
            }
            catch (Exception ex)
            {
                // Failures from creating the folder or the solution are only logged; the user sees
                // no message.
                logger_.ErrorFormat("CCW.Shell.CmdPackage.FileNewCallback: Unexpected Exception {0}", ex);
            }
        }

        /// <summary>
        /// Open Sample code local folder
        /// </summary>
        private void SampleCodeLocalFolderCallback(object sender, System.EventArgs e)
        {
            var sPathSampleCode = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + SampleodeDefaultPath;
            // This opens the common Documents sample folder with the shell's default handler.
            System.Diagnostics.Process.Start(sPathSampleCode);
        }

        /// <summary>
        /// Open sample project
        /// </summary>
        private void SampleProjectOpenCallback(object sender, System.EventArgs e)
        {
            var sPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)
                            + SampleProjectDefaultPath;
            // The sample project folder is used only as the starting folder of the open dialog.
            OpenSpecificProject(sPath);
        }

        /// <summary>
        /// Open specified app project (used for opening sample or recent projects)
        /// </summary>
        private void OpenSpecificProject(string solutionPath)
        {

            if (string.IsNullOrWhiteSpace(solutionPath))
            {
                return;
            }

            // FilterIndex is 1-based, so the .ccwsln filter is selected first.
            var openDialog = new OpenFileDialog
            {
                InitialDirectory = solutionPath,
                Filter = String.Format(SELDALOR.Core.Globalization.ShellRes.
                            CmdPackageFileOpenandSaveFilterCaption, "CCW", "(*.ccwsln)|*.ccwsln|", "(*.*)|*.*"),
                FilterIndex = 1
            };

            if (openDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                var solutionFileName = openDialog.FileName;
                IVsSolution solutionService = GetService(typeof(SVsSolution)) as IVsSolution;

                // Must close currently opened solution, or OpenSolution will fail
                bool proceed = CloseSolutionIfOpen();
                if (!proceed)
                {
                    return;
                }

                // A file is added to the recent list only when the open returns S_OK.
                int hr = solutionService.OpenSolutionFile(0, solutionFileName);
                if (hr != VSConstants.S_OK)
                {
                    System.Windows.Forms.MessageBox.Show(SELDALOR.Core.Globalization.ShellRes.CmdPackageFileOpenErrorMessage,
                                                             CCWTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    MRUItemsUtil.AddToMRUList(solutionFileName);
                }

            }
            catch (Exception e)
            {
                logger_.ErrorFormat("File open Call back failure {0}", e);
                System.Windows.Forms.MessageBox.Show(SELDALOR.Core.Globalization.ShellRes.CmdPackageFileOpenandSaveErrorMessage
                                    + " " + e.Message, CCWTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        /// <summary>
        /// This function is the callback used to execute the File Open menu.
        /// </summary>
        private void FileOpenCallback(object sender, System.EventArgs e)
        {
            // The open dialog starts in the configured default folder.
            OpenSpecificProject(SELDALOR.ShellInterop.AppRegUtils.DefaultOpenFolder);
        }


        /// <summary>
        /// This function is the callback used to execute the File Close menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileCloseCallback(object sender, System.EventArgs e)
        {
            var solutionService = (IVsSolution)GetService(typeof(SVsSolution));
            if (!(CloseSolutionIfOpen()))
            {
                return;
            }
        }

        /// <summary>
        /// This function is the callback used to execute the File->Save menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileSaveCallback(object sender, System.EventArgs e)
        {
            var solutionService = (IVsSolution)GetService(typeof(SVsSolution));

            // Only when there is a solution
            if (this.m_ApplicationObject.Solution == null )
            {
                return;
            }
            
            // The solution is added to the recent list before the save, whether or not the save
            // happens.
            m_solutionFullName = this.Solution.FullName;
            MRUItemsUtil.AddToMRUList(m_solutionFullName);

            bool isSolutionOpen = this.m_ApplicationObject.Solution.IsOpen;
            bool isSolutionDirty = (TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.CheckForDirty());

            // Saving is skipped only when the solution is neither open nor dirty.
            if (!(isSolutionOpen || isSolutionDirty))
                return;
                        
            TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.SaveToPath(m_solutionFullName); 
        }

        /// <summary>
        /// Closes the open solution, prompting to save it if it is dirty.
        /// </summary>
        private bool CloseSolutionIfOpen()
        {
            try
            {
                if (TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.IsSolutionOpen())
                {
                    string solutionFileName = this.Solution.FullName;
                    int hr = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil.CloseSolutionPromptSaveIfDirty();
                    // A result of 0 is S_OK. The closed file goes to the recent list only if it
                    // exists on disk, so an unsaved new solution is not listed.
                    if (hr == 0)
                    {
                        var fileInfo = new System.IO.FileInfo(solutionFileName);
                        if (fileInfo.Exists)
                        {
                            MRUItemsUtil.AddToMRUList(solutionFileName);
                        }
                    }
                    else if (hr == VSConstants.E_ABORT)
                    {
                        // false tells callers the user cancelled, and they stop without opening or
                        // creating anything.
                        return false;
                    }
                    else //close solution failure
                    {
                        logger_.ErrorFormat
                            ("Not able to close solution, VSConstants value :{0}", hr.ToString());
                        System.Windows.Forms.MessageBox.Show(SELDALOR.Core.Globalization.
                            ShellRes.CmdPackageFailedToCloseProjectMessage,
                                                               CCWTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            catch (Exception ce)
            {
                logger_.ErrorFormat("CCW.Shell.CmdPackage.CloseSolutionIfOpen: Unexpected Exception {0}", ce);
                // Unexpected errors are logged and rethrown. Callers such as FileNewCallback catch
                // them.
                throw;
            }
            // A close that fails without E_ABORT still returns true, after the message, so the
            // caller continues.
            return true;
        }

        #region Solution Monitoring

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            // Only a newly created solution gets recent-list or cleanup handling here. For an
            // existing solution, this method just resets the state below.
            if (this.m_bIsNewSolution == true)
            {
                if (this.m_bWasSolutionSaved)
                {
                    // Add the solution to the list of recents projects -> Guarantees that this file will always be there
                    if (! String.IsNullOrEmpty(this.m_solutionFullName))
                        MRUItemsUtil.AddToMRUList(this.m_solutionFullName);
                }
                else
                {
                    // Remove the saved files, since solution did not get saved
                    if (!(String.IsNullOrEmpty(this.m_solutionDirectory)))
                        if (this.m_deleteSolution == true)
                        {
                            var directory = new DirectoryInfo(this.m_solutionDirectory);
                            if (directory.Exists == true)
                            {
                                try
                                {
                                    // This is a recursive delete of the whole solution folder.
                                    // Failures are logged and rethrown to the caller of the
                                    // solution event.
                                    directory.Delete(true);
                                }
                                catch (Exception ex)
                                {
                                    logger_.ErrorFormat("CCW.Shell.CmdPackage.OnAfterCloseSolution: Exception while deleting solution files {0}", ex);
                                    throw;
                                }
                            }
                        }
                    // Remove the solution from the list or recents projects -> Since it was not saved it should not appear there
                    if (!(String.IsNullOrEmpty(this.m_solutionFullName)))
                        if (this.m_deleteSolution == true)
                            MRUItemsUtil.RemoveFromMruList(this.m_solutionFullName);

                }
            }

            // The per-solution state is cleared so the next open or create starts from defaults.
            m_bIsNewSolution = false;
            m_bWasSolutionSaved = false;
            m_solutionDirectory = string.Empty;
            m_solutionFullName = string.Empty;
            m_solutionFullNameOnClose = string.Empty;

            ActivateDeviceAndPOWindow();

            InitFeatureMatrixAccessState();

            RefreshShellTitle();

            // This releases the access requested in OnBeforeOpenSolution and also after renames.
            // It runs after the cleanup above has finished.
            SELDALOR.ShellInterop.Permission.ReleaseSlnAccess();
            
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            UpdateFeatureMatrixAccessState();

            return VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            UpdateFeatureMatrixAccessState();

            return VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            // A nonzero fNewSolution marks a newly created solution. OnBeforeCloseSolution and
            // OnAfterCloseSolution use this flag to decide whether unsaved files get cleaned up.
            this.m_bIsNewSolution = (fNewSolution == 0 ? false : true);
            // The full name is captured here so a later rename can find the old folder in
            // OnSolutionPropertyChanged.
            m_solutionFullName = this.Solution.FullName;

            // Add rename solution event handler
            SubscribeSolutionPropertyChanged();

            UpdateFeatureMatrixAccessState();    
            RefreshShellTitle();
            ActivateDeviceAndPOWindow();

            // HaveSlnAccess reflects the RequestSlnAccess made in OnBeforeOpenSolution. Without
            // access, the user is told and the solution is closed.
            if (!SELDALOR.ShellInterop.Permission.HaveSlnAccess)
            {
                    string text = string.Format(SELDALOR.Core.Globalization.ShellRes.CmdPackageOpenSolutionErrorMessage,
                                        this.m_solutionFullName);
                    System.Windows.Forms.MessageBox.Show(text, CCWTitleText,
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    CloseSolutionAsync();  
            }

            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            if (Solution != null)
            {
                foreach (IAcfProject proj in Solution.Projects)
                {
                    // A Micro800 project is recognised by comparing the runtime type's full name
                    // as a string. A type rename elsewhere would silently stop this match.
                    bool isM800Project = proj.CamProject.GetType().ToString() == "SELDALOR.Vsx.Micro800CamLibrary";
                    if (proj.CamProject.Document.IsDirty)
                    {
                        if (isM800Project && !(this.m_bWasSolutionSaved))
                        {
                            this.m_ProjectDirectory = proj.ProjectFolder;
                        }
                    }
                    else
                    {
                        // Any project that is not dirty clears m_deleteSolution, so one clean
                        // project keeps the folder from being deleted on close.
                        this.m_deleteSolution = false;
                    }

                    // The feature matrix access is reset only when the project being closed is
                    // this Micro800 project.
                    if (isM800Project &&
                        TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.CompareIVsHierarchyNodes(
                            pHierarchy, proj.Hierarchy as IVsHierarchy))
                    {
                        InitFeatureMatrixAccessState();
                    }
                }
            }

            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            // Solution can be close by OnBeforeOpenProject if someone open a solution when there is already a solution open.
            this.m_bWasSolutionSaved = this.m_ApplicationObject.Solution.Saved;

            //remove rename event handler
            UnsubscribeSolutionPropertyChanged();

            IVsSolution solutionService = GetGlobalService(typeof(IVsSolution)) as IVsSolution;
            object solutionDir, solutionFullName;
            // The directory is recorded only for a new solution that was never saved. It stays
            // empty otherwise, and OnAfterCloseSolution deletes nothing when it is empty.
            if (this.m_bIsNewSolution && !this.m_bWasSolutionSaved)
            {
                solutionService.GetProperty((int)__VSPROPID.VSPROPID_SolutionDirectory, out solutionDir);
                this.m_solutionDirectory = solutionDir as string;
            }
            this.m_ProjectDirectory = string.Empty;
            // The solution file name is read before the close completes, because the service no
            // longer reports it afterwards.
            solutionService.GetProperty((int)__VSPROPID.VSPROPID_SolutionFileName, out solutionFullName);

            this.m_solutionFullNameOnClose = solutionFullName as string; 
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }


        // Add rename solution event handler
        private void SubscribeSolutionPropertyChanged()
        {
            // The solution object must implement INotifyPropertyChanged, or this cast throws.
            var projSln = Solution;
            ((INotifyPropertyChanged)(projSln)).PropertyChanged += OnSolutionPropertyChanged;
        }

        // Remove rename solution event handler
        private void UnsubscribeSolutionPropertyChanged()
        {
            // This pairs with SubscribeSolutionPropertyChanged and runs before each close, so
            // handlers do not pile up across solutions.
            var projSln = Solution;
            ((INotifyPropertyChanged)(projSln)).PropertyChanged -= OnSolutionPropertyChanged;
        }

        // CCW1.0: not supporting delete or cancel rename solution at the moment
        private void OnSolutionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to Location is treated as a rename. Other property changes are
            // ignored.
            if (e.PropertyName == "Location")
            {                
                // solution name has been changed, try to copy the revision folder
 
                try
                {

                    // m_solutionFullName still holds the pre-rename path here. It is updated only
                    // after the copy, because the copy needs the old folder.
                    string oldSolutionFolder = Path.GetDirectoryName(m_solutionFullName);
                    // A null or empty directory, as returned for a root or an empty name, skips
                    // the copy.
                    if (oldSolutionFolder != null && !String.Empty.Equals(oldSolutionFolder))
                    {
                        // try to get the revision directory and copy it to the new solution folder
                        string revisionDir = Path.Combine(oldSolutionFolder, RevisionFolder);
                        if (Directory.Exists(revisionDir))
                        {
                            // The revision folder is copied into the renamed solution's folder.
                            // The true argument is passed through to DirectoryCopy.
                            TorvaZa.ConnectedComponentsWorkbench.Utilities.IO.DirectoryCopy(revisionDir,
                                                                                                        Path.Combine(
                                                                                                        Path.
                                                                                                            GetDirectoryName
                                                                                                            (this.Solution.FullName
                                                                                                            ),
                                                                                                        RevisionFolder),
                                                                                                        true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Copy failures are only logged, so the rename still updates the name, access
                    // and recent list below.
                    logger_.Error(ex.Message);
                }

                this.m_solutionFullName = this.Solution.FullName;
                // Access is requested again for the new path, and the recent list gains the new
                // name.
                SELDALOR.ShellInterop.Permission.RequestSlnAccess(this.m_solutionFullName);
                MRUItemsUtil.AddToMRUList(this.m_solutionFullName);
            }
        }

        private bool RenameSolution(DirectoryInfo di, string newPath)
        {
            // attempts counts retries after IOException. There can be at most 3 retries of 100 ms
            // each, so 4 tries and about 300 ms of sleeping before the method gives up and returns
            // false.
            int attempts = 0;
            while (true)
            {
                try
                {
                    di.MoveTo(newPath);
                }
                // IOException is a failure to rename files that have open handles
                // that are not yet closed
                catch (IOException)
                {
                    if (attempts < 3)
                    {
                        // Files/folders typically get unlocked in under 300 ms,
                        // 100 ms with retry is more than we want the user to have to wait
                        attempts++;
                        System.Threading.Thread.Sleep(100);
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception other than IOException fails at once with no retry.
                    return false;
                }

                // This is reached only after MoveTo succeeds, so true is returned only when the
                // rename actually happened.
                break;
            }

            return true;
        }
        #endregion

        #region Helper function to deal with Solution and Projects
        private bool CheckForDebuggableProject()
        {
            if (Solution != null)
            {
                foreach (IAcfProject proj in Solution.Projects)
                {
                    // Any single Micro800 project makes the solution count as debuggable.
                    if (proj.CamProject.GetType().ToString() == "SELDALOR.Vsx.Micro800CamLibrary")
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region Feature Matrix
        private IAcfSolution Solution
        {
            get
            {
                // The solution object is fetched once and cached. A null result is not cached, so
                // the lookup is tried again on the next access.
                if (this.m_Solution == null)
                {
                    object givenSolution = GetGlobalService(typeof(IAcfSolution));
                    this.m_Solution = givenSolution as IAcfSolution;
                }
                return this.m_Solution;
            }
        }
        private void InitializeFeatureMatrix()
        {
            this.m_localFeatureMatrix = new FeatureMatrix();
            this.m_localFeatureMatrix.Init((EnvDTE80.DTE2)this.m_ApplicationObject);
            // Standard access is disabled first, then the state is set from the projects loaded at
            // that moment.
            this.m_localFeatureMatrix.DisableAccessForStandard();
            UpdateFeatureMatrixAccessState();
        }

        private void UpdateFeatureMatrixAccessState()
        {
            // If something is not initialized properly, then bail.
            if (this.m_localFeatureMatrix == null)
            {
                return;
            }
            // Always enabled if editing a debuggable project ...
            if (this.CheckForDebuggableProject())
            {
                this.m_localFeatureMatrix.RemoveAccessConstraints();
            }
            else // For NONDebug projects
            {
                // check if previous license not yet removed
                this.m_localFeatureMatrix.DisableAccess();
            }
        }
        private void InitFeatureMatrixAccessState()
        {
            if (this.m_localFeatureMatrix != null)
            {
                this.m_localFeatureMatrix.DisableAccess();
            }
        }
        #endregion

        #region  private void ActivateDeviceAndPOWindow()
        /// <summary>
        ///  
        /// Purpose: To activate Device Toolbox and Jchip Program Organizer Windows to give user immediate access to key features
        /// Notes: These windows cannot be activated until a soution and appropriate projects are opened
        /// </summary>
        /// <!--  
        /// Preconditions:
        /// AfterOpenSolution or AfterLoadProject
        /// -->
        private void ActivateDeviceAndPOWindow()
        {
            // Each property access looks the window up again through DTE, and a null result means
            // the window is not available.
            if (this.DeviceToolboxWindow != null)
            {
                this.DeviceToolboxWindow.Activate();
            }
            if (this.ProjectOrganizerWindow != null)
            {
                ProjectOrganizerWindow.Activate();
            }
        }
        #endregion  // private void ActivateDeviceWindow()

        #region  private void RegisterPriorityCommandTarget()
        /// <summary>
        /// Priority command target that supplies the text of the Build Selection menu item
        /// </summary>
        class PriorityCommandTarget : IOleCommandTarget
        {
            public int QueryStatus(ref Guid guidGroup, uint nCmdId, OLECMD[] oleCmd, IntPtr oleText)
            {
                // At the bottom of this function, we may set cmd options to this instead, but with a valid oleText
                int retVal = VSConstants.S_OK;

                // For each of the OLECMD structures passed
                for (uint i = 0; (i < oleCmd.Length) && (retVal >= 0); i++)
                {
                    retVal = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                    // Test to see what command is being querried: Build Selection
                    if ((guidGroup == typeof(VSConstants.VSStd97CmdID).GUID) && (oleCmd[i].cmdID == ((uint)VSConstants.VSStd97CmdID.BuildSel)))
                    {
                        // The caption is written only when the shell supplies a text buffer and
                        // asks for the name. Otherwise retVal stays not-supported, so the shell's
                        // own handling applies.
                        if (IntPtr.Zero != oleText)
                        {
                            // Marshal command structure over to Windows COM
                            var oleCmdText = (OLECMDTEXT)Marshal.PtrToStructure(oleText, typeof(OLECMDTEXT));

                            // CWF_DefaultText: please allocate 4096, -1 = DEFAULT)
                            if (oleCmdText.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME)
                            {
                                char[] menuItemTextArray = SELDALOR.Core.Globalization.ShellRes.CmdPackageMenuItemTextBuild.ToCharArray();

                                IntPtr offsetRGWZ = Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz");
                                IntPtr offsetCWACTUAL = Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual");
                                // One buffer slot is held back for the terminating null, so at
                                // most cwBuf - 1 characters are copied. For example, with cwBuf =
                                // 10 and a 20-character caption, 9 characters are copied, the null
                                // goes at index 9, and cwActual becomes 10.
                                int numChars = Math.Min((int)oleCmdText.cwBuf - 1, menuItemTextArray.Length);

                                // The pointer arithmetic widens to Int64 so the address is not
                                // truncated in a 64-bit process. The copy targets the inline rgwz
                                // array inside the caller's OLECMDTEXT buffer, not the managed
                                // copy made by PtrToStructure.
                                Marshal.Copy(menuItemTextArray, 0, (IntPtr)((Int64)oleText + (Int64)offsetRGWZ), numChars);

                                // Make sure to set terminating Null character!!
                                Marshal.WriteInt16((IntPtr)((Int64)oleText + (Int64)offsetRGWZ + numChars * 2), 0);
                                // cwActual counts the terminating null as well, which is why it is
                                // numChars + 1.
                                Marshal.WriteInt32((IntPtr)((Int64)oleText + (Int64)offsetCWACTUAL), numChars + 1);
                               
                                retVal = VSConstants.S_OK;
                            } // if (oleCmdText.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME)
                        } // if (IntPtr.Zero != oleText)
                    } // if ((guidGroup == typeof(VSConstants.VSStd97CmdID).GUID) && (oleCmd[i].cmdID == ((uint)VSConstants.VSStd97CmdID.BuildSel)))
                }

                return retVal;
            }


            /// <summary>
            /// Every command is refused here, so this target only changes the Build Selection
            /// caption and never handles execution.
            /// </summary>
            public int Exec(ref Guid guidGroup, uint nCmdID, uint nCmdexecopt, System.IntPtr pvaIn, System.IntPtr pvaOut)
            {
                // This section dispatches the command
                return (int)(Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);
            }
        }
        private void RegisterPriorityCommandTarget()
        {
            var priorityCommandTargetRegister = GetService(typeof(IVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
            if (priorityCommandTargetRegister != null)
            {
                uint pdwCookie;
                var commandTarget = new PriorityCommandTarget();
                // The registration uses flags 0. The cookie is held only in a local variable, so
                // this method keeps nothing that could later unregister the target.
                var hr = priorityCommandTargetRegister.RegisterPriorityCommandTarget(0, commandTarget, out pdwCookie);
            }
        }

        /// <summary>
        /// Windows listener
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        internal class NativeWindowListener : NativeWindow
        {
            private const int WM_CLOSE = 0x10;    // Reference WinUser.h from Windows SDK

            public NativeWindowListener(IntPtr handle)
            {
                this.AssignHandle(handle);
            }

            [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
            protected override void WndProc(ref System.Windows.Forms.Message msg)
            {
                // WM_CLOSE is not passed to the base WndProc. The window therefore does not close
                // directly; the File.Exit command is raised so exit handling such as save prompts
                // runs.
                switch (msg.Msg)
                {
                    //
                    // VS does not expose a STD_EXIT command, so we need to listen for WM_CLOSE 
                    // and manually invoke the File.Exit command via the DTE Commands service.
                    //
                    case WM_CLOSE:
                        //
                        // It's possible the System->Close menu was selected so the File->Exit 
                        // command could be disabled.  In this case we just bail out as there is
                        // no command to prevent.
                        //
                        var dte = Package.GetGlobalService(typeof(DTE)) as DTE2;

                        if (dte != null)
                        {
                            try
                            {
                                // The "B" format gives the braced GUID string that Commands.Raise
                                // expects.
                                string cmdguid = typeof(VSConstants.VSStd97CmdID).GUID.ToString("B");
                                object customIn = null, customOut = null;

                                dte.Commands.Raise(cmdguid, (int)VSConstants.VSStd97CmdID.Exit, ref customIn, ref customOut);
                            }
                            catch (COMException ex)
                            {
                                // If Exit cannot run, the failure is logged at debug level and the
                                // close message is dropped.
                                logger_.Debug("The File > Exit command cannot be invoked.");
                                logger_.Debug(ex);
                            }
                        }
                        break;
                    default:
                        // If this was not a WM_CLOSE let the default WndProc handle it
                        base.WndProc(ref msg);
                        break;
                }
            }
        }
        #endregion  // private void RegisterPriorityCommandTarget()

		public int OnAfterBackgroundSolutionLoadComplete()
		{
			return VSConstants.S_OK;
		}

		public int OnAfterLoadProjectBatch(bool fIsBackgroundIdleBatch)
		{
			return VSConstants.S_OK;
		}

		public int OnBeforeBackgroundSolutionLoadBegins()
		{
			return VSConstants.S_OK;
		}

		public int OnBeforeLoadProjectBatch(bool fIsBackgroundIdleBatch)
		{
			return VSConstants.S_OK;
		}

		public int OnBeforeOpenSolution(string pszSolutionFilename)
		{
            // Access is requested before the shell opens the file. OnAfterOpenSolution then checks
            // the result.
            SELDALOR.ShellInterop.Permission.RequestSlnAccess(pszSolutionFilename); 
            return VSConstants.S_OK;
		}

		public int OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle)
		{
			// Project batches are never delayed to idle time.
			pfShouldDelayLoadToNextIdle = false;
			return VSConstants.S_OK;
		}

        private void CloseSolutionAsync()  // cannot close inside OnOpenSolution
        {
            // The close is posted to the synchronization context captured when the package was
            // constructed. The lambda therefore runs later, on that context, after the
            // open-solution notification has returned.
            uiContext.Post(x =>
            {
                var solutionService = GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                if (solutionService != null)
                {
                    // Make sure that VS has completely loaded the Solution before closing
                    IVsSolution4 solutionService4 = solutionService as IVsSolution4;
                    // The solution must be fully loaded before CloseSolutionElement runs.
                    // SLNSAVEOPT_NoSave closes it without prompting and without saving.
                    solutionService4.EnsureSolutionIsLoaded((uint)__VSBSLFLAGS.VSBSLFLAGS_None);
                    int hr = solutionService.CloseSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_NoSave, null, 0);
                }
            }, null);          
        }

        #region Node Commissioning TOOL option Event Handler
	    private void RunNodeCommProcess(object sender, System.EventArgs arg)
        {
            var currentProc = System.Diagnostics.Process.GetCurrentProcess() ;
            var executableFolderPath = System.IO.Path.GetDirectoryName(currentProc.MainModule.FileName);
            // The tool path is relative to the folder of the running executable.
            var path = System.IO.Path.Combine(executableFolderPath, "PackagesToLoad\\CCWNodeComm.exe");
            
            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch(Exception exp)
            {
		        // Launch failures are only logged; the user sees no message.
		        logger_.Error(string.Format("Failed to start CCWNodeComm.exe,path:{0},error:{1}",path,exp));
            }
           
	    }
        #endregion

        #region SD Card Utility TOOL option Event Handler
	    private void RunSdCardUtilityProcess(object sender, System.EventArgs arg)
        {
            var currentProc = System.Diagnostics.Process.GetCurrentProcess();
            var executableFolderPath = System.IO.Path.GetDirectoryName(currentProc.MainModule.FileName);
            var path = System.IO.Path.Combine(executableFolderPath, "SDCardUtility\\SDCardUtility.exe");

	        try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch(Exception exp)
            {
		        // Launch failures are only logged; the user sees no message.
		        logger_.Error(string.Format("Failed to start SDCardUtility.exe,path:{0},error:{1}",path,exp));
            }
	    }
        #endregion
    }
}
