/*
 * Hosts a Visual Studio package that registers a document manager service, node icon styles and a
 * device context menu, then routes those menu commands to the currently selected device node.
 * Initialize runs after siting and, in order, registers services, styles and commands. Each
 * command pairs an invoke handler with a query handler: the invoke handler forwards a general
 * command type to RADeviceNodeType.LaunchItemAndExecCommand, and the query handler sets Visible
 * and Enabled. Both kinds of handler look up the selection on each call through
 * TryGetCurrentSelection, so no selection state is cached in the package. Disposal releases the
 * service container created during initialization.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using ZalveLia.Acf.ProjectType;
using ZalveLia.Acf.ProjectType.Authoring;
using SELDALOR.CatalogService;
using SELDALOR.GUI.Action;
using ElnoVan;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// This is the main connectivity package that provides common services to the other CCW connectivity packages.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideService(typeof(MelvizaCamDocumentManager))]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("VSPackage.ctmenu", 1)]
    [ProvideToolWindow(typeof(DeviceWindow), MultiInstances = false, Style = Microsoft.VisualStudio.Shell.VsDockStyle.MDI, Transient = true)]

    [AcfTreeNodeType(typeof(ProjectNodeType), AcfCamProjectType = typeof(MelvizaCamLibrary))]
    [AcfTreeNodeType(typeof(RADeviceNodeType), AcfCamProjectType = typeof(MelvizaCamLibrary))]
    // MELVIZA catalog support
    [CcwCatalogService(typeof(UdcCatalogService), 100)]
    [AcfDocumentManager(typeof(MelvizaCamDocumentManager), 0x7ffffffe)]
    [Guid("CB5AECF7-BB07-4d46-8097-08A76F69CD31")]
    public sealed class SeldaLorDeviceManagerPackage : Package
    {
        #region Fields

        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed package; it is filled
        /// before Initialize runs, so code reading it that early sees a package whose services are
        /// not yet registered.
        /// </summary>
        private static SeldaLorDeviceManagerPackage m_seldaLorDeviceManager = null;
        /// <summary>
        /// Child container created in RegisterServices and disposed in Dispose; it is null both
        /// before Initialize and after disposal.
        /// </summary>
        private ServiceContainer m_services = null;
        internal int m_nNextWindowID = 1;

        #endregion Fields

        #region Ctors

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public SeldaLorDeviceManagerPackage() {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Entering constructor for: {0}",
                                            this.ToString()));

            m_seldaLorDeviceManager = this;
        }

        #endregion Ctors

        #region Properties

        /// <summary>
        /// Gives access to the SeldaLorDeviceManagerPackage instance from everywhere in this assembly
        /// </summary>
        internal static SeldaLorDeviceManagerPackage SeldaLorDeviceManager
        {
            // Returns null until the constructor has run at least once.
            get { return m_seldaLorDeviceManager; }
        }

        #endregion Properties

        #region Overridden Package Implementation

        #region Initialization / Disposal

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize() {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Entering Initialize() of: {0}",
                                            this.ToString()));

            // Base initialization comes first so the package is sited; the three steps below all
            // depend on GetService, which resolves shell services only once the package is sited.
            base.Initialize();

            RegisterServices();
            InitializeStyles();
            InitializeCommands();
        }

        #endregion Initialization / Disposal

        #endregion Overridden Package Implementation

        #region Miscellaneous Helpers

        /// <summary>
        /// Registers the device context menu commands with their invoke and query handlers.
        /// </summary>
        private void InitializeCommands()
        {
            // The direct cast throws InvalidCastException if the registered service is of another
            // type.
            OleMenuCommandService menuService = (OleMenuCommandService)GetService(typeof(IMenuCommandService));

            // Command 0x1000 does nothing when invoked; its only effect is the visibility that
            // IsUDCCurrentContextQuery sets, which requires an open solution and a selected device
            // node.
            AddDeviceMenuCommand(menuService, 0x1000, DoNothingMenuInvoke, IsUDCCurrentContextQuery);
            AddDeviceMenuCommand(menuService, 0x1200, ConnectMenuInvoke, ConnectMenuQuery);
            AddDeviceMenuCommand(menuService, 0x1201, DisconnectMenuInvoke, DisconnectMenuQuery);
            AddDeviceMenuCommand(menuService, 0x1202, DownloadMenuInvoke, DownloadMenuQuery);
            AddDeviceMenuCommand(menuService, 0x1203, UploadMenuInvoke, UploadMenuQuery);
            AddDeviceMenuCommand(menuService, 0x1204, ImportMenuInvoke, ImportMenuQuery);
            AddDeviceMenuCommand(menuService, 0x1205, ExportMenuInvoke, ExportMenuQuery);
            AddDeviceMenuCommand(menuService, 0x1206, PrintMenuInvoke, PrintMenuQuery);
        }

        /// <summary>
        /// Builds one OleMenuCommand in the device menu command set; the GUID plus commandId pair
        /// has to match an entry in the menu resource for the shell to show the item and route
        /// clicks to invokeHandler.
        /// </summary>
        private static void AddDeviceMenuCommand(OleMenuCommandService menuService, int commandId, EventHandler invokeHandler, EventHandler queryHandler)
        {
            CommandID menuCommandID = new CommandID(VSCT.GuidUDCDeviceMenuCmdSet, commandId);
            OleMenuCommand menuCommand = new OleMenuCommand(invokeHandler, menuCommandID);
            // The shell raises BeforeQueryStatus before displaying the item, so the query handler
            // recomputes visibility and enabled state each time the menu opens.
            menuCommand.BeforeQueryStatus += queryHandler;
            menuService.AddCommand(menuCommand);
        }

        void DoNothingMenuInvoke(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shared body of all invoke handlers: it resolves the selected device node at click time
        /// and silently does nothing when none is selected.
        /// </summary>
        void HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes command)
        {
            RADeviceNode radNode = TryGetCurrentSelection();
            // Unlike the query handlers, this checks only the node itself, not its DeviceNodeInfo
            // or root creation result.
            if (radNode.IsNotNull())
                RADeviceNodeType.LaunchItemAndExecCommand(radNode, command);
        }

        void ConnectMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_ON_LINE_COMMISION);
        }
        void DisconnectMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_OFF_LINE);
        }
        void DownloadMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_DOWNLOAD);
        }
        void UploadMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_UPLOAD);
        }
        void ImportMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_IMPORT);
        }
        void ExportMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_EXPORT);
        }
        void PrintMenuInvoke(object sender, EventArgs e)
        {
            HandleDeviceMenuItemInvoke(BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_PRINT);
        }

        /// <summary>
        /// Connect and Disconnect are hidden entirely when the node refuses the command, while
        /// Download, Upload, Import and Export stay visible but greyed out.
        /// </summary>
        void ConnectMenuQuery(object sender, EventArgs e)
        {
            // The as-cast guard makes the handler return quietly if the sender is not an
            // OleMenuCommand.
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            RADeviceNode radNode = TryGetCurrentSelection();
            if (!ValidateSelection(radNode))
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }

            // Example: if QueryCommand returns false for this node, Connect disappears from the
            // menu instead of showing as disabled.
            bool bVisibleEnabled = RADeviceNodeType.QueryCommand(radNode, BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_ON_LINE_COMMISION);
            menuCommand.Visible = bVisibleEnabled;
            menuCommand.Enabled = bVisibleEnabled;
        }

        /// <summary>
        /// A selection counts as usable only when the node, its DeviceNodeInfo and its RootNode all
        /// exist and RootNodeCreateResult reports success; the checks run in this order so each
        /// property is read only after its owner passed the null check. Example: a node whose root
        /// creation failed reaches the last check and returns false, which hides all six commands
        /// whose queries call this method.
        /// </summary>
        private bool ValidateSelection(RADeviceNode radNode)
        {
            if (radNode.IsNull())
                return false;
            if (radNode.DeviceNodeInfo.IsNull())
                return false;
            if (radNode.DeviceNodeInfo.RootNode.IsNull())
                return false;
            if (!radNode.DeviceNodeInfo.RootNodeCreateResult.IsSuccess)
                return false;

            return true;
        }

        void DisconnectMenuQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            RADeviceNode radNode = TryGetCurrentSelection();

            if (!ValidateSelection(radNode))
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }

            bool bVisibleEnabled = RADeviceNodeType.QueryCommand(radNode, BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_OFF_LINE);
            menuCommand.Visible = bVisibleEnabled;
            menuCommand.Enabled = bVisibleEnabled;
        }

        void DownloadMenuQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            RADeviceNode radNode = TryGetCurrentSelection();
            if (!ValidateSelection(radNode))
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }
            // Visible is fixed to true here, so only Enabled depends on QueryCommand; a false
            // answer shows Download as disabled.
            menuCommand.Visible = true;
            menuCommand.Enabled = RADeviceNodeType.QueryCommand(radNode, BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_DOWNLOAD);
        }

        void UploadMenuQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            RADeviceNode radNode = TryGetCurrentSelection();
            if (!ValidateSelection(radNode))
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }
            menuCommand.Visible = true;
            menuCommand.Enabled = RADeviceNodeType.QueryCommand(radNode, BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_UPLOAD);
        }

        void ImportMenuQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            RADeviceNode radNode = TryGetCurrentSelection();
            if (!ValidateSelection(radNode))
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }
            menuCommand.Visible = true;
            menuCommand.Enabled = RADeviceNodeType.QueryCommand(radNode, BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_IMPORT);
        }
        void ExportMenuQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            RADeviceNode radNode = TryGetCurrentSelection();
            if (!ValidateSelection(radNode))
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }
            menuCommand.Visible = true;
            menuCommand.Enabled = RADeviceNodeType.QueryCommand(radNode, BRIROTO.GUI.MainPage.IMainPage.GeneralCommandTypes.GENERAL_CMD_EXPORT);
        }
        /// <summary>
        /// Print is always hidden and disabled; this query never consults the selection or
        /// QueryCommand.
        /// </summary>
        void PrintMenuQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand == null)
                return;
            menuCommand.Visible = false;
            menuCommand.Enabled = false;
        }

        /// <summary>
        /// Returns the currently selected device node, invalid selections return null.
        /// </summary>
        /// <returns>null if no device node is selected else the RADeviceNode</returns>
        static RADeviceNode TryGetCurrentSelection()
        {
            // Walks the hierarchy selection in order and returns the first RADeviceNode found, so
            // other node types are skipped and, with several device nodes selected, only the first
            // is used.
            foreach (var sel in ZalveLia.Acf.VsxBase.Hierarchy.SelectionNodeListener.CurrentSelection.NewHierarchy)
            {
                if (sel.Node is RADeviceNode)
                    return (RADeviceNode)sel.Node;
            }
            // An empty selection, or one without device nodes, gives null, which the query
            // handlers treat as hide and disable and the invoke handler treats as do nothing.
            return null;
        }

        /// <summary>
        /// Shows command 0x1000 only when a solution is open and a device node is selected; either
        /// failure sets Visible and Enabled to false.
        /// </summary>
        private void IsUDCCurrentContextQuery(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;

            if (menuCommand == null)
                return;

            // Fetched through the static GetGlobalService on every query, so the DTE object is not
            // kept in package state.
            var dte2 = (EnvDTE.DTE)GetGlobalService(typeof(EnvDTE.DTE));
            if (dte2.Solution.IsNull() || dte2.Solution.IsOpen == false)
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }
            var UDCContext = TryGetCurrentSelection();
            if (UDCContext.IsNull())
            {
                menuCommand.Visible = false;
                menuCommand.Enabled = false;
                return;
            }

            menuCommand.Visible = true;
            menuCommand.Enabled = true;
        }

        /// <summary>
        /// Registers the project style and four device node styles (normal, creating, online,
        /// faulted), each keyed by a VSCT GUID with a display name and an image.
        /// </summary>
        private void InitializeStyles()
        {
            var styleManager = GetService(typeof(ZalveLia.Acf.Core.Authoring.IAcfStyleManager)) as ZalveLia.Acf.Core.Authoring.IAcfStyleManager;
            string styleDescription = string.Empty;
            styleManager.RegisterStyle(VSCT.GuidMelvizaProjectStyle, "Melviza Project", styleDescription, Resources.Package.ToBitmap());
            styleManager.RegisterStyle(VSCT.GuidRADeviceNode, "RADeviceNode", styleDescription, Images.RADevice);
            styleManager.RegisterStyle(VSCT.GuidRADeviceNodeCreating, "RADeviceNodeCreating", styleDescription, Images.RADeviceCreating);
            styleManager.RegisterStyle(VSCT.GuidRADeviceNodeOnline, "RADeviceNodeOnline", styleDescription, Images.RADeviceOnline);
            styleManager.RegisterStyle(VSCT.GuidRADeviceNodeFaulted, "RADeviceNodeFaulted", styleDescription, Images.RADeviceFaulted);
        }

        /// <summary>
        /// The container is parented to the package, so lookups it cannot answer fall through to
        /// the package's own services.
        /// </summary>
        private void RegisterServices()
        {
            // Document management and IVsFileChangeEvents support
            m_services = new ServiceContainer(this);
            // The final true promotes the service to the parent container, making the document
            // manager reachable through the package, the service that the ProvideService attribute
            // for the same type advertises to the shell. The manager itself receives the child
            // container as its service provider.
            m_services.AddService(typeof(MelvizaCamDocumentManager), new MelvizaCamDocumentManager(m_services), true);
        }

        #region Service Disposal

        /// <summary>
        /// Clean up  things we've hooked up in load.
        /// </summary>
        /// <param name="disposing">Whether we're disposing or finalizing.</param>
        protected override void Dispose(bool disposing) {
            // Owned services are disposed only on the explicit disposing path, not during
            // finalization.
            if (disposing) {

                DisposeServices();
            }
            base.Dispose(disposing);

            // Cleared after base disposal on both paths, so a later Dispose call finds null and
            // DisposeServices returns early.
            m_services = null;
        }

        private void DisposeServices()
        {
            if (m_services == null)
                return;

            m_services.Dispose();
        }

        #endregion Services Disposal

        #endregion Miscellaneous Helpers
    }
}
