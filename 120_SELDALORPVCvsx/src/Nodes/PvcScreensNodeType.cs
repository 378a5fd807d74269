/*
 * Defines the tree node type for the screens folder under a PanelView node: it creates
 * PvcScreensNode instances, wires the add-screen command and double-click, and builds the folder
 * and its screen children. Screen data comes from the global PVc project organizer service,
 * fetched on each call; each handler returns early when it is absent. Adding a screen does one of
 * two things. It either first initializes an application from the parent node's project path and
 * catalog, or asks the open application for a new screen; then it adds a child node for each
 * listed screen. UpdateStartupScreenNumber copies the service's startup screen into the parent's
 * properties and touches the old and new startup screen nodes.
 */
using System;
using System.Linq;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.ProjectType.Concrete;
using ZalveLia.Acf.Fieldbus;
using ZalveLia.ProjectType.Concrete;
using SELDALOR.PVC.Globalization;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using ZalveLia.Acf.Vsx;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ZalveLia.ProjectType.Aam;
using SELDALOR.Micro800Controller;
using JALROTIX.PVcPrjOrgPackage.Interfaces.Vsx;
using SELDALOR.PVC.vsx;



namespace SELDALOR.PVC.vsx.Nodes
{

    [Guid("F4C33948-1DA1-421e-B378-15941D6242BB")]
	public class PvcScreensNodeType : AcfTreeNodeType
	{
        /// <summary>
        /// The add-screen query shows its command while the screen list has fewer than this plus
        /// two entries, that is, at most 100.
        /// </summary>
        public const int PVC_MAX_NUMBER_OF_SCREEN = 99;
        /// <summary>
        /// Identifies the add-screen command in the screens command set; InitCommands attaches the
        /// query and invoke handlers to it.
        /// </summary>
        static readonly CommandID PanelViewComponent_AddScreenCommand = new CommandID(VSCT.GuidPvcScreensVsxCmdSet, VSCT.CMD_AddScreenCommand);
        
        /// <summary>
        /// The ctor
        /// </summary>
        public PvcScreensNodeType()
            : base()
        {

        }

        /// <summary>
        /// Get the menu type guid of the screens node
        /// </summary>
        #region Context Menu
        public override Guid ContextMenuGuid
        {
            get { return VSCT.GuidPvcScreensVsxCmdSet; }
        }

        /// <summary>
        /// Get the menu type id of the screens node menu
        /// </summary>
        public override int ContextMenuId
        {
            get { return VSCT.IDMX_PanelViewComponent_ScreensNode; }
        }

        #endregion


        #region Model

        /// <summary>
        /// Each node of this type is a PvcScreensNode, whose name and unique id stay empty until
        /// AddPvcScreensNode sets them.
        /// </summary>
        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new PvcScreensNode();
        }

        #endregion

        public override void InitCommands()
        {
            // The command handler is taken from the node type registered under the screens node
            // GUID, while the double-click handler is attached to this instance.
            IAcfTreeNodeType type = Service.GetNodeType(VSCT.GuidPvcScreensNode);
            IAcfTreeNodeCommand cmd = type.GetCommandHandler(PanelViewComponent_AddScreenCommand);
            cmd.Query += cmdPanelViewComponent_AddScreenCommand_Query;
            cmd.Invoke += cmdPanelViewComponent_AddScreenCommand_Invoke;

            this.OnDoubleClick += PanelViewComponentScreensNodeType_OnDoubleClick;       
        }

        private void cmdPanelViewComponent_AddScreenCommand_Query(IAcfTreeNode node, ref AcfCommandStatus status, ref string text)
        {
            // Starts as enabled but not visible; only an open application whose screen list is
            // read successfully can make it visible.
            status = AcfCommandStatus.EnabledAndSupported;
            IPVcPrjOrgService pvcPrjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrg != null)
            {
                if (pvcPrjOrg.IsApplicationOpen())
                {
                    List<ScreenInfo> allScreens;
                    bool retVal = pvcPrjOrg.GetScreenInfoList(out allScreens);
                    if (retVal)
                    {
                        // Example: 100 listed screens gives 100 < 101, so the command shows; at
                        // 101 it stays hidden.
                        if (allScreens.Count < (PVC_MAX_NUMBER_OF_SCREEN + 2))
                        status = AcfCommandStatus.VisibleEnabledAndSupported;
                    }
                }
            }
            // The caption is set on every path, whatever status was chosen.
            text = ShellAndIFRes.PvcScreensNodeTypeAddScreenCaption;
        }

        /// <summary>
        /// With no application open, the whole screen list is loaded into the tree; otherwise one
        /// new screen is created and only screens without a matching child node are added.
        /// </summary>
        private void cmdPanelViewComponent_AddScreenCommand_Invoke(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService pvcPrjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrg == null)
                return;
            bool retVal = false;

            if (!pvcPrjOrg.IsApplicationOpen())
            {
                // The shell environment is set before Initialize; if the parent is not a PvcNode,
                // Initialize is skipped but the later steps still run.
                pvcPrjOrg.SetPVcShellEnvironment(PVcShellEnvironment.Vsx);
                string prjPath = string.Empty;
                PvcNode pvcNode = acfNode.Parent as PvcNode;
                if (pvcNode != null)
                {
                    prjPath = pvcNode.PVcProjectPath;
                    retVal = pvcPrjOrg.Initialize(prjPath);
                }

                // A new application is created only when the parent's selection tag holds
                // PvcNodeProperties, using its catalog name.
                PvcNodeProperties nodeProp = acfNode.Parent.Selection.Tag as PvcNodeProperties;
                if (nodeProp != null)
                    pvcPrjOrg.CreateNewApplication(nodeProp.CatalogName);

                List<ScreenInfo> allScreens;
                retVal = pvcPrjOrg.GetScreenInfoList(out allScreens);

                // Sorting by screen number makes the nodes get added in ascending order.
                allScreens.Sort(SortScreenByAscendingScreenNum);

                foreach (ScreenInfo screenInfo in allScreens)
                {
                    // A fresh PvcScreenNodeType adds each screen under the parent of the clicked
                    // node.
                    PvcScreenNodeType screenType = new PvcScreenNodeType();
                    screenType.AddPvcScreen(acfNode.Parent, screenInfo);
                }
                acfNode.Refresh();
                acfNode.RefreshChildren();
            }
            else
            {
                // The open application creates the screen here; if that fails, the tree is left
                // unchanged.
                retVal = pvcPrjOrg.CreateNewScreen();
                if (!retVal)
                    return;

                IAcfProject camProject = acfNode.Selection.Project;
                if (camProject != null)
                {
                    // The project's own tree node is refreshed after each screen is handled; if it
                    // cannot be found, nothing is added.
                    IAcfTreeNode pvcProjectTreeNode = camProject.FindTreeNode(camProject.CamProject);
                    if (pvcProjectTreeNode == null)
                        return;

                    List<ScreenInfo> allScreens;
                    retVal = pvcPrjOrg.GetScreenInfoList(out allScreens);
                    allScreens.Sort(SortScreenByAscendingScreenNum);

                    IAcfTreeNode screensNode = acfNode.Parent;
                    if (screensNode == null)
                        return;

                    foreach (ScreenInfo screenInfo in allScreens)
                    {                        
                        bool isScreenExists = false;
                        foreach (IAcfTreeNode subNode in acfNode.Nodes)
                        {
                            // A screen counts as shown when a child caption equals "number -
                            // name"; for example, screen 5 named Main matches "5 - Main".
                            string caption = screenInfo.ScreenNum.ToString() + " - " + screenInfo.Name.ToString();
                            if (subNode.Caption == caption)
                            {
                                isScreenExists = true;
                                break;
                            }
                        }
                        if (!isScreenExists)
                        {
                            // create the screen and update node hierarchy
                            PvcScreenNodeType screenType = new PvcScreenNodeType();

                            screenType.AddPvcScreen(screensNode, screenInfo);
                            // Single needs exactly one child with this screen number and throws on
                            // none or several; the found node's hierarchy and item id go to the
                            // service.
                            IAcfTreeNode pNode = acfNode.Nodes.Single(x => ((PvcScreenNodeProperties)x.Selection.Tag).ScreenNum == screenInfo.ScreenNum);
                            pvcPrjOrg.UpdateNodeHierarchy(PVcNodeHierarchy.PVcScreenNodeHierarchy, pNode.Hierarchy as IVsHierarchy, pNode.ItemId);
                        }
                        // Refreshing runs once per listed screen, inside the loop.
                        pvcProjectTreeNode.Refresh();
                        pvcProjectTreeNode.RefreshChildren();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the application through the parent's PvcNodeType first; the screen settings editor
        /// opens only if loading returned true, so a parent of another type does nothing.
        /// </summary>
        private void PanelViewComponentScreensNodeType_OnDoubleClick(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService pvcPrjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrg == null) return;

            bool retVal = false;
            IAcfTreeNode acfPvcNode = acfNode.Parent;
            PvcNodeType pvcNodeType = acfPvcNode.NodeType as PvcNodeType;
            if (pvcNodeType != null)
            {                                
                retVal = pvcNodeType.EnsurePvcApplicationLoaded(acfPvcNode);
            }

            if (retVal)
            {
                retVal = pvcPrjOrg.OpenScreenSettingsEditor();
            }
        }

        /// <summary>
        /// Comparison for List.Sort: null entries go after all others and the rest sort by
        /// ascending ScreenNum, so screens 3, null, 1 come out as 1, 3, null.
        /// </summary>
        public static int SortScreenByAscendingScreenNum(JALROTIX.PVcPrjOrgPackage.Interfaces.ScreenInfo x, JALROTIX.PVcPrjOrgPackage.Interfaces.ScreenInfo y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    // If x is null and y is null, they're equal.
                    return 0;
                }
                else
                {
                    // If x is null and y is not null, y is less than x.
                    return 1;
                }
            }
            else
            {
                // If x is not null...
                if (y == null)
                    // ...and y is null, x is less.
                    return -1;
                else
                    // ...and y is not null, compare the screen numbers.
                    return x.ScreenNum.CompareTo(y.ScreenNum);
            }
        }

        /// <summary>
        /// A screens node is an auto node
        /// </summary>
        /// 
        #region Autorised Nodes
        public override System.Guid[] Parents
        {
            // Only a PvcNode may hold a screens node.
            get { return new Guid[] { VSCT.GuidPvcNode }; }
        }

        /// <summary>
        /// Nothing is added when the parent builds; AddPvcScreensNode creates the folder
        /// explicitly.
        /// </summary>
        protected override void OnParentBuild(IAcfTreeNode parentNode, IAcfTreeNodeFactory factory)
		{
		}

		/// <summary>
		/// Returns false if the name is taken, no factory is found, or the new node is not a
		/// PvcScreensNode. On success, the node's name and unique id are both the localized Screens
		/// text, the node is stored on the PvcLibrary, and the project is marked dirty.
		/// </summary>
		public bool AddPvcScreensNode(IAcfTreeNode acfPvcNode)
		{
			string screenNodeName = ShellAndIFRes.Screens;
			string autoName = screenNodeName;
			if (IsNameUnique(acfPvcNode, autoName) == false)
			{
				// Name already exists
				return false;
			}

			PvcScreensNodeProperties screensNodeProp = new PvcScreensNodeProperties();
			screensNodeProp.Name = autoName;

			IAcfTreeNodeFactory screenNodeFactory = acfPvcNode.GetFactory(VSCT.GuidPvcScreensNode);
			if (screenNodeFactory == null)
			{
				return false;
			}

			IAcfTreeNode newNode = screenNodeFactory.AddChildNode(null, screensNodeProp) as AcfTreeNode;
			if (null == newNode)
			{
				return false;
			}

			PvcScreensNode pNode = newNode as PvcScreensNode;
			if (pNode == null)
			{
				return false;
			}
			// The Name setter reads the node's Selection to mark the project dirty and copies the
			// name into its PvcScreensNodeProperties tag.
			pNode.Name = autoName;
			pNode.SetUniqueID(autoName);

			PvcLibrary pvcProj = acfPvcNode.Selection.CamProject as PvcLibrary;
			pvcProj.PvcScreensNode = pNode;

			pvcProj.IsDirty = true;

			IPVcPrjOrgService objPvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
			if (objPvcPrjOrgService != null)
			{
				objPvcPrjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy.PVcScreensNodeHierarchy, pNode.Hierarchy as IVsHierarchy, pNode.ItemId);
			}

			return true;
		}

		/// <summary>
		/// Test the name to ensure we have a unique name.
		/// </summary>
		/// <param name="acfProjectNode"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private bool IsNameUnique(IAcfTreeNode acfProjectNode, string name)
		{
			// Check node name in the project scope
			foreach (IAcfTreeNode node in acfProjectNode.Nodes)
			{
				// Only direct children are checked, and a child matching by either unique id or
				// caption makes the name unavailable.
				if (node.UniqueId == name || node.Caption == name)
				{
					return false;
				}
			}
			return true;
		}

        #endregion

		#region Stone implementation

		/// <summary>
		/// Get the key that designate the default style.
		/// </summary>
        public override System.Guid StyleDefault
        {
            get { return VSCT.GuidPvcScreensNode; }
        }
		#endregion

		/// <summary>
		/// Accepts a PvcNode, whose first screens child is used, or a screens node itself; any
		/// other node type, a missing service or a failed read of the startup number ends the call
		/// unchanged.
		/// </summary>
		internal void UpdateStartupScreenNumber(IAcfTreeNode acfNode)
		{
			IPVcPrjOrgService ppvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
			if (ppvcPrjOrgService == null)
			{
				return;
			}

			int startupScreenNumber = 0;
			bool retValue = ppvcPrjOrgService.GetStartupScreenNumber(out startupScreenNumber);
			if (!retValue)
			{
				return;
			}

			IAcfTreeNode acfScreenNode = null;
			if (acfNode.NodeType.Guid == VSCT.GuidPvcNode)
			{
				if (acfNode.Nodes == null)
				{
					return;
				}

				foreach (IAcfTreeNode node in acfNode.Nodes)
				{
					if (node.NodeType.Guid == VSCT.GuidPvcScreensNode)
					{
						acfScreenNode = node;
						break;
					}
				}
			}
			else if (acfNode.NodeType.Guid == VSCT.GuidPvcScreensNode)
			{
				acfScreenNode = acfNode;
			}
			else
			{
				return;
			}

			// The old startup number defaults to 0 when the parent has no PvcNodeProperties; the
			// new number is stored there before the children are touched.
			int prevStartupScreenNum = 0;
			PvcNodeProperties pvcInstallationProperties = acfScreenNode.Parent.Selection.Tag as PvcNodeProperties;
			if (pvcInstallationProperties != null)
			{
				prevStartupScreenNum = pvcInstallationProperties.StartupScreen;
				pvcInstallationProperties.StartupScreen = startupScreenNumber;
			}

			if (acfScreenNode.Nodes.Count > 0)
			{
				// No child may have the previous number, for example a previous value of 0 with
				// no screen 0. The previous node is then skipped.
				IAcfTreeNode startupScreenNode = acfScreenNode.Nodes.SingleOrDefault(x => ((PvcScreenNodeProperties)x.Selection.Tag).ScreenNum == prevStartupScreenNum);
				PvcScreenNodeProperties startupScreenNodeProp = startupScreenNode != null ? startupScreenNode.Selection.Tag as PvcScreenNodeProperties : null;
				if (startupScreenNodeProp != null)
				{
					// Assigning the name to itself reruns the Name setter for the old startup
					// screen.
					startupScreenNodeProp.Name = startupScreenNodeProp.Name;
				}

				// Unlike the old one, the new startup screen must match exactly one child; for
				// example, moving startup from 1 to 3 reruns screen 1's and then screen 3's Name
				// setters.
				IAcfTreeNode newStartupScreenNode = acfScreenNode.Nodes.Single(x => ((PvcScreenNodeProperties)x.Selection.Tag).ScreenNum == startupScreenNumber);
				PvcScreenNodeProperties newStartupScreenNodeProp = newStartupScreenNode.Selection.Tag as PvcScreenNodeProperties;
				if (newStartupScreenNodeProp != null)
				{
					newStartupScreenNodeProp.Name = newStartupScreenNodeProp.Name;
				}
			}
		}
	}
}
