/*
 * Registers a Visual Studio package that owns one project-organizer service object and makes it, a
 * set of menu commands and panel-device toolbox items available to the shell. The constructor
 * creates the service before the package is sited and registers it through a callback with
 * promotion, so every command handler later reaches that same instance with GetGlobalService and
 * forwards its work to it. Initialize binds command IDs to those handlers and pairs each with a
 * BeforeQueryStatus handler. That handler shows or hides the command based on the service's shell
 * environment, its context flag and whether an application is open. Toolbox tabs and items are
 * rebuilt from the panel device table whenever the toolbox is initialized or upgraded. QueryClose
 * asks the service to close the open application before letting the shell shut down.
 */
namespace JALROTIX.PVcPrjOrgPackage
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using JALROTIX.PVcPrjOrgPackage.Interfaces;
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.PanelDeviceLibrary;
    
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
    // This attribute registers a tool window exposed by this package.
    [ProvideToolWindow(typeof(ProjectOrganizerToolWindow), MultiInstances = false, Transient = false,
         Style = VsDockStyle.Tabbed)]
    [ProvideToolWindow(typeof(DeviceToolboxToolWindow), MultiInstances = false, Transient = false,
        Style = VsDockStyle.Tabbed)]
    // This attribute registers a service exposed by this package.
    [ProvideService(typeof(SPVcPrjOrgService))]
    [ProvideToolboxItems(4, true)]
    [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource("VSPackage.ctmenu", 1)]
    [Guid("9b1025c9-9dd4-4aaf-89ba-5445e0f381a5")]
    public sealed class PVcPrjOrgPackagePackage : Package
    {
        /// <summary>
        /// Single service instance shared by the whole package; CreateService hands out this same
        /// object, so whatever state the service keeps survives between command invocations.
        /// </summary>
        private PVcPrjOrgService m_PrjOrgService;
        /// <summary>
        /// First command ID of the per-platform "new" commands: InitPVcNewCatalogMenu assigns base
        /// plus platform index, and the handlers subtract it back. With three platforms the IDs are
        /// 512, 513 and 514, and ID 513 maps back to platform index 1.
        /// </summary>
        private readonly int m_BasePVcNewCatalogCmdID = 512;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public PVcPrjOrgPackagePackage()
        {
            Trace.WriteLine(
                string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this));
            // The service is built and added here, before siting, because the container only needs
            // the creator callback; passing true promotes it to the parent provider, so the
            // service can be found through GetGlobalService, which every handler below relies on.
            m_PrjOrgService = new PVcPrjOrgService(this);
            (this as IServiceContainer).AddService(typeof(SPVcPrjOrgService),
                                                   new ServiceCreatorCallback(this.CreateService), true);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation
        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this));
            // The base call runs before any command is added so the package finishes its siting
            // work first, including proffering the service added in the constructor.
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            var mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // When the menu command service is unavailable no command is registered, but the
            // toolbox setup after this block still runs.
            if (null != mcs)
            {
                // Create the command for the menu item.
                var menuCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x0101);
                // Each command follows one pattern: a CommandID from a command-set GUID and an ID
                // that has to match the .vsct file, an invoke handler, and a BeforeQueryStatus
                // handler that decides visibility every time the shell queries the command.
                var menuItem = new OleMenuCommand(OnShowPrjOrgToolWindow, menuCommandID);
                menuItem.BeforeQueryStatus += EnableIfDS;
                mcs.AddCommand(menuItem);

                // Create the command for the menu item.
                var menuDevToolboxCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x0102);
                var menuDevToolboxItem = new OleMenuCommand(OnShowDevToolboxToolWindow, menuDevToolboxCommandID);
                menuDevToolboxItem.BeforeQueryStatus += EnableIfDS;
                mcs.AddCommand(menuDevToolboxItem);

                // Save Command
                var saveMenuCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x0103);
                var saveMenuItem = new OleMenuCommand(OnSavePVcApp, saveMenuCommandID);
                // Save, Close and Save As share one rule: shown only in DesigntimeStudioMode and
                // enabled only while an application is open.
                saveMenuItem.BeforeQueryStatus += EnableIfAppOpenedInStandAlone;
                mcs.AddCommand(saveMenuItem);

                // Close Command
                var closeMenuCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x0104);
                var closeMenuItem = new OleMenuCommand(OnClosePVcApp, closeMenuCommandID);
                closeMenuItem.BeforeQueryStatus += EnableIfAppOpenedInStandAlone;
                mcs.AddCommand(closeMenuItem);

                // Open Command
                var openMenuCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x0105);
                var openMenuItem = new OleMenuCommand(OnOpenPVcApp, openMenuCommandID);
                openMenuItem.BeforeQueryStatus += EnableIfDS;
                mcs.AddCommand(openMenuItem);

                // SaveAs Command
                var saveAsMenuCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x0106);
                var saveAsMenuItem = new OleMenuCommand(OnSaveAsPVcApp, saveAsMenuCommandID);
                saveAsMenuItem.BeforeQueryStatus += EnableIfAppOpenedInStandAlone;
                mcs.AddCommand(saveAsMenuItem);

                // New
                var menuNewProjectCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x1100);
                var menuNewProjectItem = new OleMenuCommand(OnNewPVcApp, menuNewProjectCommandID);
                menuNewProjectItem.BeforeQueryStatus += EnableIfDS;
                mcs.AddCommand(menuNewProjectItem);

                var menuNewCatalogCommandID = new CommandID(GuidList.guidPVcPrjOrgPackageCmdSet, 0x1101);
                // Registered with an empty handler, so invoking it does nothing while EnableIfDS
                // still controls whether it is visible.
                var menuNewCatalogItem = new OleMenuCommand(DoNothing, menuNewCatalogCommandID);
                menuNewCatalogItem.BeforeQueryStatus += EnableIfDS;
                mcs.AddCommand(menuNewCatalogItem);

                // Controller Device Commands
                var menuCtrlDevCmdComandID = new CommandID(GuidList.guidControllerDeviceMenuCmdSet, 0x1000);
                // The controller-device command set uses its own GUID; this entry has no action
                // and is shown only in CodeComposerEssentialMode through EnableIfCCW.
                var menuCtrlDevMenuItem = new OleMenuCommand(DoNothing, menuCtrlDevCmdComandID);
                menuCtrlDevMenuItem.BeforeQueryStatus += EnableIfCCW;
                mcs.AddCommand(menuCtrlDevMenuItem);

                // Validate
                var menuValidateCmdComandID = new CommandID(GuidList.guidControllerDeviceMenuCmdSet, 0x5100);
                var menuValidateMenuItem = new OleMenuCommand(OnValidatePVcApp, menuValidateCmdComandID);
                // Validate, Download, Change Catalog and Generate Report are visible in
                // DesigntimeStudioMode, or in CodeComposerEssentialMode when the service reports
                // its context flag set, and are enabled only while an application is open.
                menuValidateMenuItem.BeforeQueryStatus += EnableIfDSOrPVcContextInCCWAndAppOpened;
                mcs.AddCommand(menuValidateMenuItem);

                var menuDownloadCmdComandID = new CommandID(GuidList.guidControllerDeviceMenuCmdSet, 0x5101);
                var menuDownloadMenuItem = new OleMenuCommand(OnDownloadPVcApp, menuDownloadCmdComandID);
                menuDownloadMenuItem.BeforeQueryStatus += EnableIfDSOrPVcContextInCCWAndAppOpened;
                mcs.AddCommand(menuDownloadMenuItem);

                var menuChangeCatalogCmdComandID = new CommandID(
                    GuidList.guidControllerDeviceMenuCmdSet, 0x5105);
                var menuChangeCatalogMenuItem = new OleMenuCommand(OnChangeCatalog, menuChangeCatalogCmdComandID);
                menuChangeCatalogMenuItem.BeforeQueryStatus += EnableIfDSOrPVcContextInCCWAndAppOpened;
                mcs.AddCommand(menuChangeCatalogMenuItem);

                var menuGenerateReportCmdComandID = new CommandID(
                    GuidList.guidControllerDeviceMenuCmdSet, 0x5104);
                var menuGenerateReportMenuItem = new OleMenuCommand(OnGenerateReport, menuGenerateReportCmdComandID);
                menuGenerateReportMenuItem.BeforeQueryStatus += EnableIfDSOrPVcContextInCCWAndAppOpened;
                mcs.AddCommand(menuGenerateReportMenuItem);

                var menuExportPVcAppCmdComandID = new CommandID(GuidList.guidControllerDeviceMenuCmdSet, 0x5103);
                var menuExportPVcAppMenuItem = new OleMenuCommand(OnExportPVcApp, menuExportPVcAppCmdComandID);
                // Export uses a stricter rule: it is visible only in CodeComposerEssentialMode
                // with the context flag set, and stays hidden in DesigntimeStudioMode.
                menuExportPVcAppMenuItem.BeforeQueryStatus += EnableIfPVcContextInCCWAndAppOpened;
                mcs.AddCommand(menuExportPVcAppMenuItem);

                // Adds one "new" command per platform after the fixed commands, using IDs counted
                // up from m_BasePVcNewCatalogCmdID.
                InitPVcNewCatalogMenu(mcs);
            }

            // Both events run OnRefreshToolbox, which rebuilds with reset order whenever the shell
            // initializes or upgrades its toolbox; the direct call below fills the toolbox once at
            // load time.
            ToolboxInitialized += OnRefreshToolbox;
            ToolboxUpgraded += OnRefreshToolbox;
            InitToolbox(false);
        }

        /// <summary>
        /// Rebuilds the four panel-device toolbox tabs. For each category it removes the tab's
        /// items and the tab itself, then loads the device library assembly from this assembly's
        /// folder to supply bitmaps. It adds the tabs back and finally adds one item per
        /// design-time-visible device. bReset only changes the category order, which is the order
        /// tabs are removed and re-added: true gives Entry, Display, DrawingTools, Advanced and
        /// false the reverse.
        /// </summary>
        private void InitToolbox(bool bReset)
        {
            var toolboxService = GetService(typeof(IToolboxService)) as IToolboxService;
            var vsToolbox = GetService(typeof(IVsToolbox)) as IVsToolbox;
            // Unless both toolbox services are present, nothing is removed or added and the method
            // returns silently.
            if (null == vsToolbox
                || null == toolboxService)
            {
                return;
            }
            var cxtList = new List<String>();
            if (bReset)
            {
                cxtList.Add(PVcPanelDeviceLibStrRes.Entry);
                cxtList.Add(PVcPanelDeviceLibStrRes.Display);
                cxtList.Add(PVcPanelDeviceLibStrRes.DrawingTools);
                cxtList.Add(PVcPanelDeviceLibStrRes.Advanced);
            }
            else
            {
                cxtList.Add(PVcPanelDeviceLibStrRes.Advanced);
                cxtList.Add(PVcPanelDeviceLibStrRes.DrawingTools);
                cxtList.Add(PVcPanelDeviceLibStrRes.Display);
                cxtList.Add(PVcPanelDeviceLibStrRes.Entry);
            }

            // Clearing existing items and tabs first keeps repeated calls, such as those from the
            // initialize and upgrade events, from leaving duplicate items.
            foreach (string category in cxtList)
            {
                foreach (ToolboxItem existToolboxItem in toolboxService.GetToolboxItems(category))
                {
                    toolboxService.RemoveToolboxItem(existToolboxItem);
                }
                vsToolbox.RemoveTab(category);
            }

            // Populate the toolbox
            string dllPath = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                @"PVcPanelDeviceLibrary.dll");
            // The library file is loaded by path from beside the executing assembly and is used
            // only as the source of the manifest bitmap resources named by each device's Bitmap
            // property. A missing file makes LoadFile throw after the old tabs have been removed.
            var pvcPanelDevAssembly = Assembly.LoadFile(dllPath);
            // Add new tabs
            foreach (var panelDevCategory in cxtList)
            {
                // Tabs are added in list order before any item is placed into them by category.
                vsToolbox.AddTab(panelDevCategory);
            }
            //Add items and their bitmaps to the tabs
            foreach (PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType fKey in PanelDeviceLibrary.DeviceManager.PanelDeviceInfo.Keys)
            {
                PanelDeviceInfo panelDevInfo = PanelDeviceLibrary.DeviceManager.PanelDeviceInfo[fKey];
                // Devices marked not DesignTimeVisible get no toolbox item.
                if (!panelDevInfo.DesignTimeVisible)
                {
                    continue;
                }
                // The data object carries the PanelDeviceInfo keyed by its type, so whoever
                // receives a dropped item can read the device description back using that same
                // type key.
                var pDataObject = new OleDataObject();

                pDataObject.SetData(typeof(PanelDeviceInfo), panelDevInfo);

                // AddItem takes an array; its single element describes this one item's text,
                // bitmap and flags.
                TBXITEMINFO[] itemInfo = new TBXITEMINFO[1];
                itemInfo[0].bstrText = panelDevInfo.DisplayName;

                Stream bitmapStream = pvcPanelDevAssembly.GetManifestResourceStream(panelDevInfo.Bitmap);
                Bitmap bm = new Bitmap(bitmapStream);

                // Magenta marks the transparent colour both here and when the 16-bit bitmap handle
                // is created below, so the two values must agree.
                itemInfo[0].clrTransparent = (uint)ColorTranslator.ToWin32(Color.Magenta);

                // Pass the bitmap handle
                // or if not set, ToolboxControlsInstaller.CreateItemInfo function will create it from the object passed later.
                itemInfo[0].hBmp = ControlPaint.CreateHBitmap16Bit(bm, Color.Magenta);
                // TBXIF_DONTPERSIST asks the toolbox not to persist these items; they are
                // recreated by this method on each rebuild instead.
                itemInfo[0].dwFlags = (uint)(__TBXITEMINFOFLAGS.TBXIF_DONTPERSIST);

                // Add the items; it needs OleDataObject for internal use
                ErrorHandler.ThrowOnFailure(vsToolbox.AddItem(pDataObject, itemInfo, panelDevInfo.Category));
            }
            // After filling, the Entry tab is selected regardless of bReset, and Refresh makes the
            // toolbox show the new content.
            toolboxService.SelectedCategory = PVcPanelDeviceLibStrRes.Entry;
            toolboxService.Refresh();
            return;
        }

        /// <summary>
        /// Creator callback registered in the constructor: it returns the prebuilt instance for
        /// SPVcPrjOrgService and null for any other type, so no service object is constructed here.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (typeof(SPVcPrjOrgService) == serviceType)
            {
                return m_PrjOrgService;
            }
            return null;
        }

        private void InitPVcNewCatalogMenu(OleMenuCommandService mcs)
        {
            // One command per platform list entry, in list order: entry idx gets ID
            // m_BasePVcNewCatalogCmdID + idx, and all of them share OnNewPVcApp and
            // OnPVcNewCatalogQueryStatus, which recover idx from the ID. An empty platform list
            // adds none.
            for (int idx = 0; idx < JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformList.Items.Count; ++idx)
            {
                // New
                var menuNewProjectCommandID = new CommandID(
                    GuidList.guidPVcPrjOrgPackageCmdSet, m_BasePVcNewCatalogCmdID + idx);
                var menuNewProjectItem = new OleMenuCommand(OnNewPVcApp, menuNewProjectCommandID);
                menuNewProjectItem.BeforeQueryStatus += OnPVcNewCatalogQueryStatus;
                mcs.AddCommand(menuNewProjectItem);
            }
        }

        /// <summary>
        /// Called when the shell is about to close. canClose starts as true, so a missing service
        /// never blocks shutdown.
        /// </summary>
        protected override int QueryClose(out bool canClose)
        {
            canClose = true;
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null == pPrjOrgService)
            {
                return VSConstants.S_OK;
            }
            // In CodeComposerEssentialMode the open application is left alone and the base
            // decision is used.
            if (pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.CodeComposerEssentialMode)
            {
                return base.QueryClose(out canClose);
            }
            // Otherwise the application is closed first. If CloseApplication returns false,
            // canClose vetoes the shutdown while the call still returns S_OK, because the HRESULT
            // reports that the query succeeded rather than carrying the answer.
            bool bCloundClose = pPrjOrgService.CloseApplication();
            if (false == bCloundClose)
            {
                canClose = false;
                return VSConstants.S_OK;
            }
            // The temporary directory is cleaned only after a successful close; the base
            // implementation then sets the final canClose value.
            pPrjOrgService.CleanupApplicationTempDirectory();
            return base.QueryClose(out canClose);
        }

        #endregion

        /////////////////////////////////////////////////////////////////////////////
        // Menu Call Back

        private void OnNewPVcApp(object sender, EventArgs e)
        {
            // Shared by the 0x1100 command and every per-platform command, so the platform is
            // recovered from the invoking command's ID.
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // The platform index is the command ID minus the base: for ID 514 and base 512 it
                // is 2, and the display name of Items[2] goes to CreateNewApplication. IDs outside
                // 0 to Count-1 do nothing.
                int id = menuCommand.CommandID.ID - m_BasePVcNewCatalogCmdID;
                if (id >= 0
                    && id < JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformList.Items.Count)
                {
                    var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (null != pPrjOrgService)
                    {
                        pPrjOrgService.CreateNewApplication(
                            JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformList.Items[id].PlatformName.PlatformDisplayName);
                    }
                }
            }
        }

        private void OnOpenPVcApp(object sender, EventArgs e)
        {
            // This and the handlers below look the service up globally on each call and do nothing
            // when it is unavailable; the actual work lives in the service.
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.OpenApplication();
            }
        }

        private void OnClosePVcApp(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.CloseApplication();
            }
        }

        private void OnSavePVcApp(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.SaveApplication(string.Empty);
            }
        }

        private void OnSaveAsPVcApp(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.SaveAsApplication();
            }
        }

        /// <summary>
        /// Empty invoke handler for commands whose only behaviour here is their visibility, decided
        /// by their query-status handler.
        /// </summary>
        private void DoNothing(object sender, EventArgs e)
        {
        }

        private void OnValidatePVcApp(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.ValidateApplication();
            }
        }

        private void OnDownloadPVcApp(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.DownloadApplicationToPvc(string.Empty, null);
            }
        }

        private void OnChangeCatalog(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null != pPrjOrgService)
                {
                    pPrjOrgService.ChangePVcCatalog(string.Empty);
                }
            }
        }

        private void OnGenerateReport(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.GenerateApplicationReport();
            }
        }

        private void OnExportPVcApp(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != pPrjOrgService)
            {
                pPrjOrgService.ExportApplication();
            }
        }

        private void OnShowPrjOrgToolWindow(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null == pPrjOrgService)
            {
                return;
            }
            pPrjOrgService.ShowPVcProjectOrganizer(true);
        }

        private void OnShowDevToolboxToolWindow(object sender, EventArgs e)
        {
            var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null == pPrjOrgService)
            {
                return;
            }
            pPrjOrgService.ShowPVcDeviceToolbox(true);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Query Status for Menu

        private void EnableIfDS(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // Every query-status handler first hides and disables the command, so any early
                // exit, including a missing service, leaves it hidden. This one shows and enables
                // the command only in DesigntimeStudioMode.
                menuCommand.Visible = false;
                menuCommand.Enabled = false;

                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;

                if (null != pPrjOrgService
                    && pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.DesigntimeStudioMode)
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = true;
                }
            }
        }

        private void EnableIfCCW(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // Mirror of EnableIfDS: the command is shown and enabled only in
                // CodeComposerEssentialMode.
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null == pPrjOrgService)
                {
                    return;
                }
                if (pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.CodeComposerEssentialMode)
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = true;
                }
            }
        }

        private void EnableIfAppOpenedInStandAlone(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null != pPrjOrgService
                    && pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.DesigntimeStudioMode)
                {
                    menuCommand.Visible = true;
                    // Visibility follows the environment and the enabled state follows the open
                    // application: in DesigntimeStudioMode with nothing open, the command is shown
                    // but greyed out.
                    menuCommand.Enabled = pPrjOrgService.IsApplicationOpen();
                }
            }
        }

        private void EnableIfAppOpenedInCCW(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // Same rule as EnableIfAppOpenedInStandAlone, but for CodeComposerEssentialMode.
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null != pPrjOrgService
                    && pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.CodeComposerEssentialMode)
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = pPrjOrgService.IsApplicationOpen();
                }
            }
            
        }

        private void EnableIfDSOrPVcContextInCCWAndAppOpened(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null == pPrjOrgService)
                {
                    return;
                }
                var isPVcContext = pPrjOrgService.GetPVcContext();
                // Worked cases: DesigntimeStudioMode shows the command whatever the context flag;
                // CodeComposerEssentialMode with the flag false keeps it hidden; with the flag
                // true and no application open it is shown but disabled. Any other environment
                // value keeps it hidden.
                if ((pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.CodeComposerEssentialMode
                     && isPVcContext)
                    || (pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.DesigntimeStudioMode))
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = pPrjOrgService.IsApplicationOpen();
                }
            }
        }

        private void EnableIfPVcContextInCCWAndAppOpened(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null == pPrjOrgService)
                {
                    return;
                }
                var isPVcContext = pPrjOrgService.GetPVcContext();
                // Unlike the previous handler, DesigntimeStudioMode does not qualify here, so the
                // command stays hidden in that environment.
                if (pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.CodeComposerEssentialMode)
                {
                    if (isPVcContext)
                    {
                        menuCommand.Visible = true;
                        menuCommand.Enabled = pPrjOrgService.IsApplicationOpen();
                    }
                }
            }
        }

        private void OnPVcChangeCatalogQueryStatus(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // Depends only on whether an application is open, not on the shell environment.
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null != pPrjOrgService
                    && pPrjOrgService.IsApplicationOpen())
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = true;
                }
            }
        }

        private void OnPVcNewCatalogQueryStatus(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            if (null != menuCommand)
            {
                // Besides setting visibility, this handler relabels each per-platform command with
                // its platform's display name, outside DesigntimeStudioMode the command stays
                // hidden and keeps its text.
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                var pPrjOrgService = GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null != pPrjOrgService
                    && pPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.DesigntimeStudioMode)
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = true;
                    // Same index rule as OnNewPVcApp: ID 513 with base 512 gives index 1, labelled
                    // with the display name of Items[1]. An out-of-range ID leaves the command
                    // visible and enabled with its text unchanged.
                    int id = menuCommand.CommandID.ID - m_BasePVcNewCatalogCmdID;
                    if (id >= 0
                        && id < JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformList.Items.Count)
                    {
                        menuCommand.Text = JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformList.Items[id].PlatformName.PlatformDisplayName;
                    }
                }
            }
        }

        private void OnRefreshToolbox(object sender, EventArgs e)
        {
            // Toolbox events always rebuild with reset order, so after such an event the tabs are
            // added Entry first, whereas the first load from Initialize uses the reverse order.
            InitToolbox(true);
        }
    }
}
