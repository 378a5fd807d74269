using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Globalization;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using EnvDTE;
using EnvDTE80;

using ZalveLia.Acf;

using ZalveLia.Acf.VsxBase;
using ZalveLia.Acf.VsxBase.Utility;
using ZalveLia.Acf.VsxBase.Shell;
using ZalveLia.Acf.VsxBase.Hierarchy;

using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Imperative;

using ZalveLia.Acf.ProjectType;
using ZalveLia.Acf.ProjectType.Authoring;

using ZalveLia.Acf.Core.Authoring;

using ZalveLia.Workbench.Aam.Dictionary;

using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces.Events;
using SELDALOR.PVC.vsx.Nodes;
using SELDALOR.PVC.Globalization;
using SELDALOR.CatalogService;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Micro800Controller;

namespace SELDALOR.PVC.vsx
{
    /// <summary>
    /// Shell registration attributes: the package auto-loads on the given UI context, exposes a
    /// multi-instance transient MDI tool window, and binds each PVC node type and the document
    /// manager to the PvcLibrary project type; PvcDocumentManager is both offered as a service and
    /// registered with the document manager attribute.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("VSPackage.ctmenu", 2)]
    [ProvideToolWindow(typeof(PanelViewComponentWindow), Style = VsDockStyle.MDI, Transient = true, MultiInstances = true)]
    [AcfTreeNodeType(typeof(PvcProjectNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [AcfTreeNodeType(typeof(PvcNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [AcfTreeNodeType(typeof(PvcTagNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [AcfTreeNodeType(typeof(PvcRecipeNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [AcfTreeNodeType(typeof(PvcScreensNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [AcfTreeNodeType(typeof(PvcScreenNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [AcfTreeNodeType(typeof(PvcAlarmNodeType), AcfCamProjectType = typeof(PvcLibrary))]
    [ProvideService(typeof(PvcDocumentManager))]
    [AcfDocumentManager(typeof(PvcDocumentManager), 2147483647)]
    [CcwCatalogService(typeof(PvcCatalogService), 200)]
    [Guid("13739A08-C840-4870-9012-8EE697C5F0E3")]

    public sealed class PvcVsxPackage 
        : Package
    {
        #region CTOR, Persist, GetData, SetData

        /// <summary>
        /// Set by the constructor and read through PvcPackage; it stays null until the shell has
        /// constructed the package, and a later construction replaces it.
        /// </summary>
        private static PvcVsxPackage m_ThisPackage;


        /// <summary>
        /// Runs before Initialize, so it can only use global services; the organizer subscriptions
        /// are skipped entirely when that service is not available yet.
        /// </summary>
        public PvcVsxPackage()
            : base()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

            // Published first so static helpers and other classes can reach the package through
            // PvcPackage as soon as construction begins.
            m_ThisPackage = this;

            IPVcPrjOrgService PvcPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PvcPrjOrgService != null)
            {
                // Tells the organizer it is hosted in Visual Studio before any handlers are
                // attached.
                PvcPrjOrgService.SetPVcShellEnvironment(PVcShellEnvironment.VisualStudio);
                EventHandler<PVcTagEventArgs> PvcTagAssignmentHandler = new EventHandler<PVcTagEventArgs>(OnPvcTagAssignment);
                EventHandler<PVcScreenEventArgs> PvcScreenNameChangedHandler = new EventHandler<PVcScreenEventArgs>(OnPvcScreenNameChanged);
                EventHandler<PVcScreenEventArgs> PvcScreenNumberChangedHandler = new EventHandler<PVcScreenEventArgs>(OnPvcScreenNumberChanged);
                EventHandler<EventArgs> PvcAppValidityChangedHandler = new EventHandler<EventArgs>(OnPvcAppValidityChanged);
                // OnPvcScreenDeletedChanged takes a plain EventArgs, which delegate parameter
                // contravariance lets it bind to EventHandler<PVcScreenEventArgs>.
                EventHandler<PVcScreenEventArgs> PvcScreenDeletedEventHandler = new EventHandler<PVcScreenEventArgs>(OnPvcScreenDeletedChanged);
                EventHandler<EventArgs> PvcAppDirtyChangedHandler = new EventHandler<EventArgs>(OnPvcApplicationDirtyChanged);

                // Each handler is tied to its own event type; the local delegates are not kept in
                // fields.
                PvcPrjOrgService.SubscribePVcProjectOrganizerEvent<PVcTagEventArgs>(PVcProjectOrganizerEventType.PVcTagAssignment, PvcTagAssignmentHandler);
                PvcPrjOrgService.SubscribePVcProjectOrganizerEvent<PVcScreenEventArgs>(PVcProjectOrganizerEventType.PVcScreenNameChanged, PvcScreenNameChangedHandler);
                PvcPrjOrgService.SubscribePVcProjectOrganizerEvent<PVcScreenEventArgs>(PVcProjectOrganizerEventType.PVcScreenNumberChanged, PvcScreenNumberChangedHandler);
                PvcPrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcAppValidityChanged, PvcAppValidityChangedHandler);
                PvcPrjOrgService.SubscribePVcProjectOrganizerEvent<PVcScreenEventArgs>(PVcProjectOrganizerEventType.PVcScreenDeleted, PvcScreenDeletedEventHandler);
                PvcPrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.PVcAppDirtyChanged, PvcAppDirtyChangedHandler);
            }
        }

        /// <summary>
        /// Gives internal code the package instance without a service lookup; returns null if no
        /// package has been constructed.
        /// </summary>
        internal static PvcVsxPackage PvcPackage
        {
            get
            {
                return m_ThisPackage;
            }
        }

        #endregion

        #region Package Members

        /// <summary>
        /// base.Initialize must run first so that GetService can resolve the menu command service
        /// and the style manager used below.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();

            //Register "Import" Menu Command in right click context menu
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                // The command lives in the shared file import/export command set, so its placement
                // in context menus is decided by that command set.
                CommandID menuCommandID = new CommandID(VSCT.GuidCCWShellFileImportExportCmdSet, VSCT.CMD_ImportApplicationCommand);
                OleMenuCommand imPvcAppCommand = new OleMenuCommand(new EventHandler(OnImportPvcApplication), menuCommandID);
                // BeforeQueryStatus lets the visibility and enabled state be recomputed each time
                // the menu is shown rather than once at registration.
                imPvcAppCommand.BeforeQueryStatus += new EventHandler(OnImportPvcApplicationQueryStatus);
                mcs.AddCommand(imPvcAppCommand);
            }


            //subscribe to change of node selection change
            _acfTreeNodeService = GetGlobalService(typeof(IAcfTreeNodeService)) as IAcfTreeNodeService;
            if (_acfTreeNodeService != null)
            {
                _acfTreeNodeService.SelectionChanged += acfTreeNodeService_SelectionChanged;
            }

            // Services are registered before styles; InitializeStyles depends only on
            // IAcfStyleManager, not on the container built here.
            RegisterServices();
            InitializeStyles();
        }

        /// <summary>
        /// Runs when the shell asks whether it may close; it only schedules temp cleanup and leaves
        /// the close decision to the base class.
        /// </summary>
        protected override int QueryClose(out bool canClose)
        {

            //Clean up temp app directory
            object application = GetGlobalService(typeof(IAcfSolution));
            // The solution is used without a null check, so this path expects the ACF solution
            // service to be available at close.
            IAcfSolution Solution = application as IAcfSolution;

            IList<IAcfProject> Projects = Solution.Projects;
            foreach (IAcfProject project in Projects)
            {
                // Project type is matched by its upper-cased full type name, so a PvcLibrary is
                // recognised without a direct type test.
                if (project.CamProject.GetType().ToString().ToUpperInvariant() == "SELDALOR.PVC.VSX.PVCLIBRARY")
                    (project.CamProject as PvcLibrary).CleanPvcTempAppDirectory = true;
            }

            // With no projects open there is no PvcLibrary to do the cleanup, so the organizer
            // service is asked to clear the temp application directory itself.
            if (Projects.Count == 0)
            {
                IPVcPrjOrgService pvcPrjSvc = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (pvcPrjSvc != null)
                    pvcPrjSvc.CleanupApplicationTempDirectory();
            }

            return base.QueryClose(out canClose);
        }

        /// <summary>
        /// Each style ties a node GUID from VSCT to a display name and an icon; nodes whose style
        /// GUID is not registered here get no icon from this package.
        /// </summary>
        private void InitializeStyles()
        {
            //This is needed when you unload and reload your project, styles are lost.
            IAcfStyleManager mgr = GetService(typeof(IAcfStyleManager)) as IAcfStyleManager;
            // The package icon resource is converted with ToBitmap, while the other tree images
            // are already bitmaps.
            mgr.RegisterStyle(VSCT.GuidPvcProjectStyle, "PanelView Project", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.Package.ToBitmap());
            mgr.RegisterStyle(VSCT.GuidPvcNode, "PanelViewComponentNode", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemImage);
            mgr.RegisterStyle(VSCT.GuidPvcNode_T6, "PanelViewComponentNode_T6", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemT6);
            mgr.RegisterStyle(VSCT.GuidPvcNode_T4T, "PanelViewComponentNode_T4T", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemT4T);
            mgr.RegisterStyle(VSCT.GuidPvcNode_T3M, "PanelViewComponentNode_T3M", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemT3M);
            mgr.RegisterStyle(VSCT.GuidPvcNode_K3M, "PanelViewComponentNode_K3M", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemK3M);
            mgr.RegisterStyle(VSCT.GuidPvcNode_K2M, "PanelViewComponentNode_K2M", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemK2M);
            mgr.RegisterStyle(VSCT.GuidPvcNode_F2M, "PanelViewComponentNode_F2M", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemF2M);

            // Refresh-node styles are registered for three models, separately from the component
            // node styles above.
            mgr.RegisterStyle(VSCT.GuidPvcRNode_T10T, "PanelViewRefreshNode_T10T", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCRTreeItemT10T);
            mgr.RegisterStyle(VSCT.GuidPvcRNode_T7T, "PanelViewRefreshNode_T7T", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCRTreeItemT7T);
            mgr.RegisterStyle(VSCT.GuidPvcRNode_T4T, "PanelViewRefreshNode_T4T", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCRTreeItemT4T);

            mgr.RegisterStyle(VSCT.GuidPvcStartupScreenNode, "PanelViewComponentStartupScreenNode", string.Empty, SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemStartupScreenImage);
            Bitmap tagIcon = SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemTagImage;
            // Magenta is the key colour for these five tree icons; MakeTransparent changes the
            // shared resource bitmap in place before it is registered.
            tagIcon.MakeTransparent(Color.Magenta);
            mgr.RegisterStyle(VSCT.GuidPvcTagNode, "PanelViewComponentTagNode", string.Empty, tagIcon);

            Bitmap recipeIcon = SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemRecipeImage;
            recipeIcon.MakeTransparent(Color.Magenta);
            mgr.RegisterStyle(VSCT.GuidPvcRecipeNode, "PanelViewComponentRecipeNode", string.Empty, recipeIcon);

            Bitmap screensIcon = SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemScreensImage;
            screensIcon.MakeTransparent(Color.Magenta);
            mgr.RegisterStyle(VSCT.GuidPvcScreensNode, "PanelViewComponentScreensNode", string.Empty, screensIcon);

            Bitmap screenIcon = SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemScreenImage;
            screenIcon.MakeTransparent(Color.Magenta);
            mgr.RegisterStyle(VSCT.GuidPvcScreenNode, "PanelViewComponentScreenNode", string.Empty, screenIcon);

            Bitmap alarmIcon = SELDALOR.PVC.Globalization.ShellAndIFRes.PVCTreeItemAlarmImage;
            alarmIcon.MakeTransparent(Color.Magenta);
            mgr.RegisterStyle(VSCT.GuidPvcAlarmNode, "PanelViewComponentAlarmNode", string.Empty, alarmIcon);
        }

        /// <summary>
        /// The container is parented to the package, so services added here can be promoted to the
        /// package's own service table.
        /// </summary>
        private void RegisterServices()
        {
            //Register any service that this package relies upon here
            m_services = new ServiceContainer(this);
            // The last argument true promotes the document manager to the parent container, so it
            // can be found through the package's GetService as well as through m_services.
            m_services.AddService(typeof(PvcDocumentManager), new PvcDocumentManager(m_services), true);
        }
        #endregion


        /// <summary>
        /// Managed cleanup runs only when disposing is true; the container field is cleared in both
        /// cases after the base class has disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeServices();

                // Removing the handler stops the tree node service from keeping this package alive
                // and calling into it after disposal.
                if (_acfTreeNodeService != null)
                {
                    _acfTreeNodeService.SelectionChanged -= acfTreeNodeService_SelectionChanged;
                }
            }

            base.Dispose(disposing);
            m_services = null;
        }

        /// <summary>
        /// Safe to call when RegisterServices never ran, because the container is checked for null
        /// first.
        /// </summary>
        private void DisposeServices()
        {
            if (m_services == null)
                return;
            m_services.Dispose();
        }

        /// <summary>
        /// Holds the tree node service obtained in Initialize; null if that service was not
        /// present.
        /// </summary>
        IAcfTreeNodeService _acfTreeNodeService;
        private ServiceContainer m_services;

        /// <summary>
        /// Handles a tag assignment request from the organizer: a tag value is sent back only if a
        /// controller resource was selected, the variable selector returned a variable of a
        /// supported type, it is not a VARGLOBAL, and it belongs to a document. Every other outcome
        /// either shows a message box or returns without calling SetTagValue.
        /// </summary>
        private void OnPvcTagAssignment(object sender, PVcTagEventArgs args)
        {
            string tagNameToAssign = string.Empty;
            string tagDataType = string.Empty;
            bool isValidTagSelection = false;
            bool isSystemVariable = false;

            IAcfResource selectedResource = null;

            try
            {
                // Any exception while reading the selected resource is swallowed and treated as no
                // resource, which leads to the controller-not-selected message below.
                selectedResource = SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance.GetResource();
            }
            catch { }

            if (selectedResource != null)
            {
                #region *** Micro810 Filtering ***
                // The controller name is compared upper-cased, so any casing of MICRO810 is
                // rejected and the handler stops before the selector opens.
                if ((selectedResource as IAcfNamedPart).Name != null && (selectedResource as IAcfNamedPart).Name.ToString().ToUpperInvariant() == "MICRO810")
                {
                    string msg = string.Format(ShellAndIFRes.PvcControllerNotSupportedMessage, "[" + (selectedResource as IAcfNamedPart).Name.ToString() + "]");
                    VSMessageBox.Show(msg);
                    return;
                }
                #endregion

                IWbVariableSelectorManager manager = GetService(typeof(IWbVariableSelectorManager)) as IWbVariableSelectorManager;
                // The selector shows global, local, IO and iterated variables for the selected
                // resource; cancelling returns null and ends the handler with no message.
                IAcfVariableAccess variableAccess = manager.ShowSelectionDialog(selectedResource, null, false, WbVisibleGridType.VisibleGlobal | WbVisibleGridType.VisibleLocal | WbVisibleGridType.VisibleIO | WbVisibleGridType.VisibleIterated) as IAcfVariableAccess;
                if (variableAccess == null)
                    return;

                if (variableAccess.Variable != null)
                {
                    string dynVariableAssignment = (variableAccess.Variable as IAcfNamedPart).FullName;
                    // IsVariableDataTypeSupportedinPvc shows its own message for unsupported
                    // types, so this call can raise a message box before the checks below.
                    isValidTagSelection = IsVariableDataTypeSupportedinPvc(variableAccess);
                    // Kind is compared by its upper-cased text; VARGLOBAL marks a system variable
                    // here, which is reported and then blocks the assignment at the end.
                    isSystemVariable = (variableAccess.Variable.Kind.ToString().ToUpperInvariant() == "VARGLOBAL") ? true : false;

                    if (isSystemVariable)
                    {
                        VSMessageBox.Show(ShellAndIFRes.PvcSystemVariablesNotSupportedMessage);
                    }

                    // A non-empty Statements list is handled separately from a plain variable
                    // access; in that case the variable's parent must also be a symbolic element
                    // before a name is taken.
                    if (variableAccess.Statements.Count != 0)
                    {
                        if (isValidTagSelection && !isSystemVariable)
                        {
                            IAcfSymbolicElement localDoc = variableAccess.Variable.Document as IAcfSymbolicElement;

                            if (localDoc != null)
                            {
                                IAcfSymbolicElement varParent = (variableAccess.Variable.Parent as IAcfSymbolicElement);
                                if (varParent != null && variableAccess != null)
                                {
                                    // The tag name is the text form of the whole variable access,
                                    // not the variable's FullName computed above.
                                    tagNameToAssign = variableAccess.ToString();
                                    tagDataType = GetPvcDataType(variableAccess);
                                }
                            }
                            else
                            {
                                // Without a symbolic document the selection is marked invalid, so
                                // the final SetTagValue call is skipped.
                                isValidTagSelection = false;
                                VSMessageBox.Show(ShellAndIFRes.TempPvcLocalScopeVarSelectionMessage);
                            }
                        }
                    }
                    else
                    {
                        if (isValidTagSelection && !isSystemVariable)
                        {
                            IAcfSymbolicElement g_doc = variableAccess.Variable.Document as IAcfSymbolicElement;
                            if (g_doc != null)
                            {
                                tagNameToAssign = variableAccess.ToString();
                                tagDataType = GetPvcDataType(variableAccess);
                            }
                            else
                            {
                                isValidTagSelection = false;
                                VSMessageBox.Show(ShellAndIFRes.TempPvcLocalScopeVarSelectionMessage);
                            }
                            tagDataType = GetPvcDataType(variableAccess);
                        }

                    }
                }
                else
                {
                    // Reached when the selector returned an access with no variable; the message
                    // is formatted with an empty type name.
                    string msg = string.Format(ShellAndIFRes.PvcDataTypeNotSupportedMessage, string.Empty);
                    VSMessageBox.Show(msg);
                    return;
                }
            }
            else
            {
                // After this message execution still continues, but both flags are false so
                // nothing is sent to the organizer.
                VSMessageBox.Show(ShellAndIFRes.PvcControllerNotSelectedMessage);
            }

            IPVcPrjOrgService pvcPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null == pvcPrjOrgService)
                return;


            if (isValidTagSelection && !isSystemVariable)
            {
                // args.Id identifies the tag slot being assigned; the data type string comes from
                // GetPvcDataType, e.g. "Unsigned 16 bit integer" for UINT.
                pvcPrjOrgService.SetTagValue(args.Id, tagDataType, tagNameToAssign);
            }
        }

        /// <summary>
        /// Builds a "program:" prefixed name from the part of FullName after the third period. For
        /// "a.b.c.d", IndexOf finds periods at 1, 3 and 5, so the result is "program:d"; an empty
        /// FullName returns an empty string.
        /// </summary>
        private string RetrieveLocalScopeVariable(IAcfVariableAccess iVariable)
        {
            string scopedVar = string.Empty;
            string tagSelectedName = (iVariable.Variable as IAcfNamedPart).FullName;

            if ((iVariable.Variable as IAcfNamedPart).FullName.Length == 0)
                return scopedVar;

            int numPeriods = 0;
            int startIndex = 0;
            // Each pass searches from one past the previous hit; when IndexOf returns -1 the next
            // pass restarts from index 0.
            for (int i = 0; i < 3; i++)
            {
                if (numPeriods >= tagSelectedName.Length)
                    break;

                startIndex = numPeriods + 1;
                numPeriods = tagSelectedName.IndexOf(".", startIndex);
            }

            if (numPeriods < tagSelectedName.Length)
            {
                scopedVar = "program:" + tagSelectedName.Substring(numPeriods + 1);
            }

            return scopedVar;
        }

        /// <summary>
        /// Accepts exactly nine standard types: BOOL, SINT, USINT, INT, UINT, DINT, UDINT, REAL and
        /// STRING. Any other type shows a message naming it in brackets and returns false, so
        /// callers get a user-visible side effect on rejection.
        /// </summary>
        private bool IsVariableDataTypeSupportedinPvc(IAcfVariableAccess iVariable)
        {
            bool isDataTypeSupported = false;

            if (iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Bool
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Sint
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Usint
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Int
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Uint
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Dint
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Udint
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.Real
                || iVariable.Variable.DataType.StandardDataType == AcfStandardDataType.String
               )
                isDataTypeSupported = true;
            else
            {
                string msg = string.Format(ShellAndIFRes.PvcDataTypeNotSupportedMessage, "[" + iVariable.Variable.DataType.StandardDataType + "]");
                VSMessageBox.Show(msg);
            }
            return isDataTypeSupported;
        }

        /// <summary>
        /// Maps the expression's data type name to the display type string the organizer expects;
        /// names are matched case-sensitively and any unmatched name falls back to "16 bit
        /// integer".
        /// </summary>
        private static string GetPvcDataType(IAcfVariableAccess iVariable)
        {
            IAcfExpression iVarExpr = iVariable as IAcfExpression;
            string pvcDataType = string.Empty;
            // An access that is not an IAcfExpression yields an empty string rather than the
            // default mapping.
            if (iVarExpr != null)
            {
                // Uses the expression's DataType name, which can differ from the variable's
                // StandardDataType that IsVariableDataTypeSupportedinPvc checked.
                string VariableDataTypeSelected = (iVarExpr.DataType as IAcfNamedPart).Name.ToString();
                switch (VariableDataTypeSelected)
                {
                    case "INT":
                        pvcDataType = "16 bit integer";
                        break;
                    case "DINT":
                        pvcDataType = "32 bit integer";
                        break;
                    case "REAL":
                        pvcDataType = "Real";
                        break;
                    case "STRING":
                        pvcDataType = "String";
                        break;
                    case "BOOL":
                        pvcDataType = "Boolean";
                        break;
                    case "SINT":
                        pvcDataType = "8 bit integer";
                        break;
                    case "USINT":
                        pvcDataType = "Unsigned 8 bit integer";
                        break;
                    case "UINT":
                        pvcDataType = "Unsigned 16 bit integer";
                        break;
                    case "UDINT":
                        pvcDataType = "Unsigned 32 bit integer";
                        break;
                    default:
                        pvcDataType = "16 bit integer";
                        break;
                }

            }
            return pvcDataType;
        }

        /// <summary>
        /// Same name matching as GetPvcDataType but yields integer codes: INT 2, DINT 3, REAL 4,
        /// STRING 8, BOOL 11, SINT 16, USINT 17, UINT 18, UDINT 19, unmatched names 2, and 0 when
        /// the access is not an IAcfExpression.
        /// </summary>
        private static int GetPvcIntDataType(IAcfVariableAccess iVariable)
        {
            IAcfExpression iVarExpr = iVariable as IAcfExpression;
            int pvcDataType = 0;
            if (iVarExpr != null)
            {
                string VariableDataTypeSelected = (iVarExpr.DataType as IAcfNamedPart).Name.ToString();
                switch (VariableDataTypeSelected)
                {
                    case "INT":
                        pvcDataType = 2;
                        break;
                    case "DINT":
                        pvcDataType = 3;
                        break;
                    case "REAL":
                        pvcDataType = 4;
                        break;
                    case "STRING":
                        pvcDataType = 8;
                        break;
                    case "BOOL":
                        pvcDataType = 11;
                        break;
                    case "SINT":
                        pvcDataType = 16;
                        break;
                    case "USINT":
                        pvcDataType = 17;
                        break;
                    case "UINT":
                        pvcDataType = 18;
                        break;
                    case "UDINT":
                        pvcDataType = 19;
                        break;
                    default:
                        pvcDataType = 2;
                        break;
                }

            }
            return pvcDataType;
        }

        /// <summary>
        /// Renames the screen node whose properties carry args.Id, so the tree label follows a
        /// rename made in the organizer; the label format is number, dash, name, e.g. screen 3
        /// named Main becomes "3 - Main".
        /// </summary>
        private void OnPvcScreenNameChanged(object sender, PVcScreenEventArgs args)
        {
            object application = GetGlobalService(typeof(IAcfSolution));
            IAcfSolution Solution = application as IAcfSolution;
            if (Solution == null)
                return;

            IList<IAcfProject> Projects = Solution.Projects;

            IAcfTreeNode PVcScreensTreeNode = null; //Save history node

            foreach (IAcfProject project in Projects)
            {
                // Projects are matched by the fixed name "PVc Project"; a project with another
                // name is never searched.
                if (project.Name == "PVc Project")
                {
                    IAcfTreeNode pvcCamTreeNode = project.FindTreeNode(project.CamProject);
                    // The screens node is looked for among the children of the first child of the
                    // CAM project's tree node, matched by its full type name string.
                    if (pvcCamTreeNode.Nodes[0].Nodes != null && pvcCamTreeNode.Nodes[0].Nodes.Count > 0)
                    {
                        foreach (IAcfTreeNode h_node in pvcCamTreeNode.Nodes[0].Nodes)
                        {
                            if ((h_node).GetType().ToString() == "SELDALOR.PVC.vsx.Nodes.PvcScreensNode")
                            {
                                PVcScreensTreeNode = h_node;
                                break;
                            }
                        }
                    }
                }
                // This check sits inside the project loop, so the loop stops after the first
                // project where a screens node was found, whether or not a matching screen was
                // renamed.
                if (PVcScreensTreeNode != null)
                {
                    foreach (IAcfTreeNode historyNode in PVcScreensTreeNode.Nodes)
                    {
                        // Each screen node keeps its PvcScreenNodeProperties in Selection.Tag;
                        // nodes with other tag types are skipped.
                        PvcScreenNodeProperties historyHoverProperty = historyNode.Selection.Tag as PvcScreenNodeProperties;
                        if (historyHoverProperty != null && historyHoverProperty.Id == args.Id)
                        {
                            PvcScreenNode PvcHistNode = historyNode as PvcScreenNode;
                            if (PvcHistNode != null)
                            {
                                PvcHistNode.Name = args.Number + " - " + args.Name;
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Like OnPvcScreenNameChanged it relabels the matching screen node, and it also writes the
        /// new number into the node's properties, then recomputes the startup screen and pushes
        /// that number to the application node.
        /// </summary>
        private void OnPvcScreenNumberChanged(object sender, PVcScreenEventArgs args)
        {
            object application = GetGlobalService(typeof(IAcfSolution));
            IAcfSolution Solution = application as IAcfSolution;
            if (Solution == null)
                return;

            IList<IAcfProject> Projects = Solution.Projects;

            IAcfTreeNode PVcScreensTreeNode = null; //Save history node

            foreach (IAcfProject project in Projects)
            {
                if (project.Name == "PVc Project")
                {
                    IAcfTreeNode pvcCamTreeNode = project.FindTreeNode(project.CamProject);
                    if (pvcCamTreeNode.Nodes[0].Nodes != null && pvcCamTreeNode.Nodes[0].Nodes.Count > 0)
                    {
                        foreach (IAcfTreeNode h_node in pvcCamTreeNode.Nodes[0].Nodes)
                        {
                            if ((h_node).GetType().ToString() == "SELDALOR.PVC.vsx.Nodes.PvcScreensNode")
                            {
                                PVcScreensTreeNode = h_node;
                                break;
                            }
                        }
                    }
                }
                if (PVcScreensTreeNode != null)
                {
                    foreach (IAcfTreeNode historyNode in PVcScreensTreeNode.Nodes)
                    {
                        PvcScreenNodeProperties historyHoverProperty = historyNode.Selection.Tag as PvcScreenNodeProperties;
                        if (historyHoverProperty != null)
                        {
                            int id = historyHoverProperty.Id;
                            if (historyHoverProperty.Id == args.Id)
                            {
                                PvcScreenNode PvcHistNode = historyNode as PvcScreenNode;
                                if (PvcHistNode != null)
                                {
                                    PvcHistNode.Name = args.Number + " - " + args.Name;
                                    PvcScreenNodeProperties screenNumProperties = PvcHistNode.Selection.Tag as PvcScreenNodeProperties;
                                    if (screenNumProperties != null)
                                    {
                                        // ScreenNum is updated only when the properties object is
                                        // found again through the renamed node; the loop breaks
                                        // only in that case.
                                        screenNumProperties.ScreenNum = args.Number;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }

            #region *** Startup Screen Number ***
            // Runs only when a screens node was found; the screens node type recalculates the
            // startup screen before the organizer is asked for its number.
            if (PVcScreensTreeNode != null)
            {
                IPVcPrjOrgService pvcPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null == pvcPrjOrgService)
                    return;

                PvcScreensNodeType screenNodeType = PVcScreensTreeNode.NodeType as PvcScreensNodeType;
                if (screenNodeType != null)
                {
                    screenNodeType.UpdateStartupScreenNumber(PVcScreensTreeNode);
                    int startupScreenNum = 0;
                    // If the organizer reports no startup screen number, the application node
                    // keeps its old value and the property browser is not refreshed.
                    bool bRet = pvcPrjOrgService.GetStartupScreenNumber(out startupScreenNum);
                    if (bRet)
                    {
                        IAcfTreeNode pvcAppTreeNode = GetPvcAppTreeNode();

                        if (pvcAppTreeNode != null)
                        {
                            // The application node's PvcNodeProperties object is what the property
                            // grid displays, so setting StartupScreen here changes what the user
                            // sees.
                            PvcNodeProperties pvcPropsnode = pvcAppTreeNode.Selection.Tag as PvcNodeProperties;
                            if (pvcPropsnode != null)
                            {
                                pvcPropsnode.StartupScreen = startupScreenNum;
                            }

                            IVsUIShell uiShell = GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                            if (pvcPrjOrgService != null)
                            {
                                // Passing 0 refreshes the property browser so the new value shows
                                // without reselecting the node.
                                uiShell.RefreshPropertyBrowser(0);
                            }
                        }
                    }
                }
            }
            #endregion
        }

        #region *** Validity ***

        /// <summary>
        /// Copies the organizer's validity flag onto the application node's properties and
        /// refreshes the property browser; nothing happens when the service or the application node
        /// is missing.
        /// </summary>
        private void OnPvcAppValidityChanged(object sender, EventArgs args)
        {
            IPVcPrjOrgService pvcPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null == pvcPrjOrgService)
                return;

            IAcfTreeNode pvcAppTreeNode = GetPvcAppTreeNode();

            if (pvcAppTreeNode != null)
            {
             
                bool validity = pvcPrjOrgService.IsApplicationValid();

                PvcNodeProperties pvcPropsnode = pvcAppTreeNode.Selection.Tag as PvcNodeProperties;
                if (pvcPropsnode != null)
                {
                    pvcPropsnode.Validity = validity;
                }

                IVsUIShell uiShell = GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                if (pvcPrjOrgService != null)
                {
                    uiShell.RefreshPropertyBrowser(0);
                }
            }
        }

        #endregion

        /// <summary>
        /// After a screen is deleted, asks the screens node type to recompute the startup screen
        /// number; unlike the rename handlers, the project loop has no break.
        /// </summary>
        private void OnPvcScreenDeletedChanged(object sender, EventArgs args)
        {
            object application = GetGlobalService(typeof(IAcfSolution));
            IAcfSolution Solution = application as IAcfSolution;
            if (Solution == null)
                return;

            IList<IAcfProject> Projects = Solution.Projects;

            IAcfTreeNode PVcScreensTreeNode = null; //Save history node

            foreach (IAcfProject project in Projects)
            {
                if (project.Name == "PVc Project")
                {
                    IAcfTreeNode pvcCamTreeNode = project.FindTreeNode(project.CamProject);
                    if (pvcCamTreeNode.Nodes[0].Nodes != null && pvcCamTreeNode.Nodes[0].Nodes.Count > 0)
                    {
                        foreach (IAcfTreeNode h_node in pvcCamTreeNode.Nodes[0].Nodes)
                        {
                            if ((h_node).GetType().ToString() == "SELDALOR.PVC.vsx.Nodes.PvcScreensNode")
                            {
                                PVcScreensTreeNode = h_node;
                                break;
                            }
                        }
                    }
                }

                if (PVcScreensTreeNode != null)
                {
                    // Returning here when the service is missing also ends the loop over remaining
                    // projects.
                    IPVcPrjOrgService pvcPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (null == pvcPrjOrgService)
                        return;

                    PvcScreensNodeType screenNodeType = PVcScreensTreeNode.NodeType as PvcScreensNodeType;
                    if (screenNodeType != null)
                    {
                        screenNodeType.UpdateStartupScreenNumber(PVcScreensTreeNode);
                    }
                }
            }
        }

        #region *** Saving Dirty State of Application ***

        /// <summary>
        /// Marks the PvcLibrary behind the application node as dirty so the project is treated as
        /// modified and prompts for saving.
        /// </summary>
        private void OnPvcApplicationDirtyChanged(object sender, EventArgs args)
        {
            object application = GetGlobalService(typeof(IAcfSolution));
            IAcfSolution Solution = application as IAcfSolution;
            if (Solution == null)
                return;

            IAcfTreeNode appTreeNode = GetPvcAppTreeNode();
            PvcNode pvcNode = appTreeNode as PvcNode;
            // Both checks cover the same case, because a null node also fails the PvcNode cast.
            if (pvcNode == null || appTreeNode == null)
                return;

            (pvcNode.Selection.CamProject as PvcLibrary).IsDirty = true;
        }

        #endregion

        /// <summary>
        /// Finds the application node as the direct child of a "PVc Project" CAM node whose type
        /// name is PvcNode; returns null if the solution service is missing or no such node exists.
        /// </summary>
        private IAcfTreeNode GetPvcAppTreeNode()
        {
            IAcfTreeNode pvcAppTreeNode = null;

            object application = GetGlobalService(typeof(IAcfSolution));
            IAcfSolution Solution = application as IAcfSolution;
            if (Solution == null)
                return null;

            IList<IAcfProject> Projects = Solution.Projects;

            // The outer loop has no break, so with several matching projects the node from the
            // last one is returned.
            foreach (IAcfProject project in Projects)
            {
                if (project.Name == "PVc Project")
                {
                    IAcfTreeNode pvcCamTreeNode = project.FindTreeNode(project.CamProject);
                    // The guard checks that the first child has children, but the search itself
                    // runs over the CAM node's direct children.
                    if (pvcCamTreeNode.Nodes[0].Nodes != null && pvcCamTreeNode.Nodes[0].Nodes.Count > 0)
                    {
                        foreach (IAcfTreeNode pvcNode in pvcCamTreeNode.Nodes)
                        {
                            if ((pvcNode).GetType().ToString() == "SELDALOR.PVC.vsx.Nodes.PvcNode")
                            {
                                pvcAppTreeNode = pvcNode;
                                break;
                            }
                        }
                    }
                }
            }
            return pvcAppTreeNode;
        }



        /// <summary>
        /// The import command starts visible and enabled; it is hidden and disabled only when the
        /// solution has a Micro800 CAM project and the connected controller is debugging.
        /// </summary>
        private void OnImportPvcApplicationQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand pvcCommand = sender as OleMenuCommand;
            if (null != pvcCommand)
            {
                pvcCommand.Visible = true;
                pvcCommand.Enabled = true;

                object application = GetGlobalService(typeof(IAcfSolution));
                IAcfSolution Solution = application as IAcfSolution;
                bool hasM800Project = false;

                IList<IAcfProject> Projects = Solution.Projects;
                foreach (IAcfProject project in Projects)
                {
                    // Any project whose CAM type name upper-cases to the Micro800 library name
                    // sets the flag; without one the command stays enabled.
                    if (project.CamProject.GetType().ToString().ToUpperInvariant() == "SELDALOR.VSX.MICRO800CAMLIBRARY")
                    {
                        hasM800Project = true;
                    }
                }

                if (!hasM800Project)
                    return;

                if (ConnectedController.Instance.Debugging)
                {
                    pvcCommand.Visible = false;
                    pvcCommand.Enabled = false;
                }
                
            }
        }

        /// <summary>
        /// Imports a PanelView application file: it refuses when a PvcLibrary project already
        /// exists, creates a new PVC project from a catalog item, and copies the chosen file into
        /// that project's folder under the application name.
        /// </summary>
        private void OnImportPvcApplication(object sender, EventArgs e)
        {
            string appName = string.Empty;
            string appDir = string.Empty;
            string appFilePath = string.Empty;

            object application = GetGlobalService(typeof(IAcfSolution));
            IAcfSolution Solution = application as IAcfSolution;
            IList<IAcfProject> Projects = Solution.Projects;
            foreach (IAcfProject project in Projects)
            {
                // Only one PVC project is allowed per solution, so the dialog is never shown once
                // one exists.
                if (project.CamProject.GetType().ToString().ToUpperInvariant() == "SELDALOR.PVC.VSX.PVCLIBRARY")
                {
                    VSMessageBox.Show(ShellAndIFRes.PvcOnlyOneProjectSupportedMessage);
                    return;
                }
            }
            System.Windows.Forms.OpenFileDialog pvcAppFileDialog = new System.Windows.Forms.OpenFileDialog();
            pvcAppFileDialog.Filter = ShellAndIFRes.PvcAppFilesDialog;

            DialogResult result = pvcAppFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                appFilePath = pvcAppFileDialog.FileName;
                string fileExtension = Path.GetExtension(appFilePath);
                // The extension check is case-sensitive, so a file ending in ".CHA" is reported as
                // not imported.
                if (fileExtension != ".cha")
                {
                    //wrong extension type
                    VSMessageBox.Show(ShellAndIFRes.PvcImportPvcAppNotSuccessful);
                }
                else
                {
                    appName = Path.GetFileNameWithoutExtension(appFilePath);
                    appDir = Path.GetDirectoryName(appFilePath);

                    // The file name without extension becomes the application and device name, so
                    // it must pass PvcNode.IsValidAppName before anything is created.
                    if (!PvcNode.IsValidAppName(appName))
                    {
                        VSMessageBox.Show(ShellAndIFRes.PvcInvalidAppNameMessage);
                        return;
                    }

                    // Defaults used when the catalog is empty or the organizer service is missing:
                    // device type "HMI", no image and no CAM type, with the import behaviour
                    // "Import".
                    string selectedDeviceType = "HMI";
                    string selectedDeviceName = appName;
                    System.Drawing.Image selectedImage = null;
                    object selectedDeviceImportBehavior = "Import";
                    System.Type selectedDeviceType2 = null;

                    PvcCatalogService pvcCatService = new PvcCatalogService();
                    if (pvcCatService != null)
                    {

                        List<IDeviceCatalogItem> pvcCatItems = pvcCatService.GetCatalogItems();
                        if (pvcCatItems.Count > 0)
                        {
                            #region Check if Controller for pvc app is supported M800, M850, other
                            IPVcPrjOrgService pvcPrjOrgService = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                            if (null != pvcPrjOrgService)
                            {
                                ApplicationInfo appInfo;
                                pvcPrjOrgService.GetCHAFileProperties(appName, appDir, out appInfo);
                                // The .cha file's platform display name is matched against catalog
                                // item names; with no match the type falls back to "HMI" and the
                                // image and CAM type come from the first catalog item.
                                IDeviceCatalogItem matchingDeviceItem = pvcCatItems.FirstOrDefault(x => x.Name == appInfo.PlatformDisplayName);

                                selectedDeviceType = matchingDeviceItem != null ? appInfo.PlatformDisplayName : "HMI";
                                selectedImage = matchingDeviceItem != null ? matchingDeviceItem.Image : pvcCatItems[0].Image;
                                selectedDeviceType2 = matchingDeviceItem != null ? matchingDeviceItem.CamType : pvcCatItems[0].CamType;
                            }
                            #endregion
                        }

                        DeviceCatalogItem item = new DeviceCatalogItem(selectedDeviceType, selectedDeviceName, selectedImage, selectedDeviceImportBehavior, selectedDeviceType2);
                        // Creating from the catalog item is what adds the new PVC project; its
                        // folder is looked up afterwards from the Projects list.
                        pvcCatService.CreateFromCatalogItem(item);

                        string pvcProjectFolderPath = string.Empty;
                        foreach (IAcfProject project in Projects)
                        {
                            if (project.CamProject.GetType().ToString().ToUpperInvariant() == "SELDALOR.PVC.VSX.PVCLIBRARY")
                            {
                                pvcProjectFolderPath = project.ProjectFolder;
                            }
                        }

                        // The copy happens only if both the source directory and the found project
                        // folder exist; otherwise the import ends with no message.
                        if (Directory.Exists(appDir) && Directory.Exists(pvcProjectFolderPath))
                        {
                            // The destination keeps the application name with a .cha extension,
                            // e.g. importing Line1.cha writes Line1.cha into the project folder.
                            pvcProjectFolderPath = pvcProjectFolderPath + "\\" + appName + ".cha";
                            try
                            {
                                // The copy overwrites an existing file of the same name; any
                                // failure is reported with the import-not-successful message.
                                System.IO.File.Copy(appFilePath, pvcProjectFolderPath, true);
                            }
                            catch (Exception)
                            {
                                VSMessageBox.Show(ShellAndIFRes.PvcImportPvcAppNotSuccessful);
                            }
                        }

                    }
                }
            }
        }

        #region OnAcfTreeNodeServiceSelectionChanged

        /// <summary>
        /// The node array passed in is not read; the selected CAM project is fetched again through
        /// GetSelectedCamProject.
        /// </summary>
        private void acfTreeNodeService_SelectionChanged(ZalveLia.Acf.Core.Authoring.IAcfTreeNode[] obj)
        {
            IAcfCamProject selectedCamProject = GetSelectedCamProject();
            if (null != selectedCamProject)
            {
                string camProj = selectedCamProject.GetType().ToString();
                IPVcPrjOrgService pvcPrjSvc = GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (pvcPrjSvc != null)
                {
                    // The check is a case-sensitive substring match on the CAM project's type
                    // name, so any type in this namespace puts the organizer in PVc context and
                    // every other project type takes it out.
                    if (camProj.Contains("SELDALOR.PVC.vsx"))
                    {
                        pvcPrjSvc.SetPVcContext(true);    
                    }
                    else 
                    {
                        pvcPrjSvc.SetPVcContext(false);
                    }
                }
            }
        }
        #endregion 

        /// <summary>
        /// Returns the project of the first selected node from which an IAcfProject can be reached,
        /// walking up parents through GetAcfElementFromHierarchy; null when nothing in the current
        /// selection leads to a project.
        /// </summary>
        public static ZalveLia.Acf.Core.Authoring.IAcfProject GetCurrentSelectedProject()
        {
            ZalveLia.Acf.Core.Authoring.IAcfProject retVal = null;
            foreach (ZalveLia.Acf.Core.Authoring.IAcfSelection acfSelection in ZalveLia.Acf.VsxBase.Hierarchy.SelectionNodeListener.CurrentSelection.NewHierarchy)
            {
                if (null != acfSelection.Node)
                {
                    object element = GetAcfElementFromHierarchy<ZalveLia.Acf.Core.Authoring.IAcfProject>(acfSelection.Node.Selection);
                    if (null != element)
                    {
                        retVal = (ZalveLia.Acf.Core.Authoring.IAcfProject)element;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns null unless the solution has a name and at least one project; it prefers the CAM
        /// project of the first new hierarchy entry and otherwise the first key of the selection
        /// grouped by project.
        /// </summary>
        public static ZalveLia.Acf.Core.Authoring.IAcfCamProject GetSelectedCamProject()
        {
            DTE2 dte = (EnvDTE.DTE)Package.GetGlobalService(typeof(EnvDTE.DTE)) as DTE2;
            if (dte == null)
                return null;

            // The ACF solution is resolved through a service provider wrapped around the DTE
            // object rather than through the package.
            ServiceProvider sp = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte);
            ZalveLia.Acf.Core.Authoring.IAcfSolution solution = (ZalveLia.Acf.Core.Authoring.IAcfSolution)sp.GetService(typeof(ZalveLia.Acf.Core.Authoring.IAcfSolution));
            if (null != solution)
            {
                if (!string.IsNullOrEmpty(solution.FullName))
                {
                    if (null == solution.Projects || solution.Projects.Count == 0)
                    {
                        return null;
                    }
                    ZalveLia.Acf.VsxBase.Shell.AcfMultiSelection multiSelection = ZalveLia.Acf.VsxBase.Hierarchy.SelectionNodeListener.CurrentSelection;
                    if (null == multiSelection)
                    {
                        return null;
                    }

                    if (multiSelection.NewHierarchy != null && multiSelection.NewHierarchy.Count > 0)
                    {
                        return multiSelection.NewHierarchy.First().CamProject;
                    }
                    else if (multiSelection.SelectionByProject != null && multiSelection.SelectionByProject.Count > 0)
                    {
                        return multiSelection.SelectionByProject.First().Key;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recursively climbs from a selection to its node's parent selection until the selection's
        /// Project is of type T; returns null at a null selection or a node with no parent.
        /// </summary>
        private static object GetAcfElementFromHierarchy<T>(ZalveLia.Acf.Core.Authoring.IAcfSelection acfSelection)
        {
            if (acfSelection != null)
            {
                if (acfSelection.Project is T)
                {
                    return acfSelection.Project;
                }
                else
                {
                    if (acfSelection.Node != null && acfSelection.Node.Parent != null)
                    {
                        return GetAcfElementFromHierarchy<T>(acfSelection.Node.Parent.Selection);
                    }
                }
            }
            return null;
        }
    }
}
