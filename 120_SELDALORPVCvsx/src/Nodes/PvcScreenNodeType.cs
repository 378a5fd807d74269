/*
 * Defines the tree node type for individual screens, which sit only under the screens folder node.
 * It creates PvcScreenNode instances and names the context menu that they show. InitCommands
 * attaches the Query and Invoke handlers for the delete screen and set startup screen commands,
 * and a double-click handler that opens the screen editor. Every handler first looks up the
 * project organizer service through Package.GetGlobalService and returns quietly if it is missing.
 * AddPvcScreen builds a new screen child through the screens node's factory and marks the owning
 * library dirty.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Xml;
using System.Linq;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Fieldbus.Aam;
using ZalveLia.Acf.ProjectType.Concrete;

using JALROTIX.PVcPrjOrgPackage.Interfaces;
using SELDALOR.PVC.Globalization;

namespace SELDALOR.PVC.vsx.Nodes
{
    #region Screen Node Type

    [System.Runtime.InteropServices.Guid("AEDDFB2C-1340-4045-8D31-DF0AD9889595")]
    public class PvcScreenNodeType : AcfTreeNodeType
    {
        public PvcScreenNodeType()
        {
            return;
        }

        public override Guid ContextMenuGuid
        {
            get { return VSCT.GuidPvcVsxCmdSet; }
        }

        public override int ContextMenuId
        {
            get { return VSCT.IDMX_PanelViewComponent_ScreenNode; }
        }

        /// <summary>
        /// Every node built for this type is a PvcScreenNode.
        /// </summary>
        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new PvcScreenNode();
        }

        /// <summary>
        /// These command ids pair the package command set GUID with a command number. InitCommands
        /// uses them to find the command handlers.
        /// </summary>
        private static readonly CommandID PanelViewComponent_DeleteScreenCommand = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_DeleteScreenCommand);
        private static readonly CommandID PanelViewComponent_SetStartupScreenCommand = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_SetStartupScreenCommand);

        /// <summary>
        /// The handlers are taken from the node type that the service has registered under the
        /// screen node GUID. Because they are attached with +=, each call to this method subscribes
        /// them again.
        /// </summary>
        public override void InitCommands()
        {
            IAcfTreeNodeType nodeType =
                this.Service.GetNodeType(VSCT.GuidPvcScreenNode);

            IAcfTreeNodeCommand cmdPanelViewComponent_DeleteScreenCommand =
         nodeType.GetCommandHandler(PanelViewComponent_DeleteScreenCommand);
            cmdPanelViewComponent_DeleteScreenCommand.Query += new TreeNodeCommandQueryHandler(cmdPanelViewComponent_DeleteScreenCommand_Query);
            cmdPanelViewComponent_DeleteScreenCommand.Invoke += new TreeNodeCommandInvokeHandler(cmdPanelViewComponent_DeleteScreenCommand_Invoke);

            IAcfTreeNodeCommand cmdPanelViewComponent_SetStartupScreenCommand =
         nodeType.GetCommandHandler(PanelViewComponent_SetStartupScreenCommand);
            cmdPanelViewComponent_SetStartupScreenCommand.Query += new TreeNodeCommandQueryHandler(cmdPanelViewComponent_SetStartupScreenCommand_Query);
            cmdPanelViewComponent_SetStartupScreenCommand.Invoke += new TreeNodeCommandInvokeHandler(cmdPanelViewComponent_SetStartupScreenCommand_Invoke);

            // The double-click handler is attached to this instance's own base event, not to the
            // node type looked up above.
            base.OnDoubleClick +=
                new TreeNodeCommandInvokeHandler(
                        this.PanelViewComponentScreenNodeType_OnDoubleClick);
        }

        /// <summary>
        /// The status starts as DISABLED, so every early return leaves the command greyed out. The
        /// caption is not touched when the tag is not screen properties.
        /// </summary>
        private void cmdPanelViewComponent_DeleteScreenCommand_Query(IAcfTreeNode node, ref AcfCommandStatus status, ref string text)
        {
            status = AcfCommandStatus.DISABLED;
            PvcScreenNodeProperties screenProperties = node.Selection.Tag as PvcScreenNodeProperties;
            if (screenProperties == null)
            {
                return;
            }

            // Don't allow delete of default screens.
            switch (screenProperties.ScreenNum)
            {
                case 1001:
                case 1002:
                    break;

                default:
                    // If screen count is 3 or less, Disable deleting a screen.
                    if (node.Parent.Nodes.Count > 3)
                    {
                        status = AcfCommandStatus.ENABLED;
                    }
                    break;
            }

            text = ShellAndIFRes.PvcScreenNodeTypeDeleteScreenCaption;
        }

        /// <summary>
        /// The steps run in order: check that the service exists and the application is open,
        /// delete the screen in the project, remove its tree node, then point the hierarchy at the
        /// startup screen again and refresh.
        /// </summary>
        private void cmdPanelViewComponent_DeleteScreenCommand_Invoke(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService PvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PvcPrjOrgService == null)
                return;

            bool result = false;
            if (!PvcPrjOrgService.IsApplicationOpen())
                return;


            // If the tag is not screen properties, DeleteScreen is called with screen number 0.
            Int32 screenNumber = 0;
            PvcScreenNodeProperties screenProperties = acfNode.Selection.Tag as PvcScreenNodeProperties;

            if (screenProperties != null)
            {
                screenNumber = screenProperties.ScreenNum;
            }
            // Do actual deletion of screen here and update the project.
            result = PvcPrjOrgService.DeleteScreen(screenNumber);

            // The tree changes only after the service reports that the deletion succeeded.
            if (!result)
                return;

            // Remove selected ScreenNode.
            IAcfTreeNode parentNode = acfNode.Parent;
            // The node is removed before the startup search below, so the deleted screen can never
            // be matched.
            parentNode.RemoveChild(acfNode);

            // Update Startup screen
            List<ScreenInfo> screenInfoList;
            result = PvcPrjOrgService.GetScreenInfoList(out screenInfoList);

            // The list is sorted by ascending screen number using the comparer from the screens
            // node type.
            screenInfoList.Sort(PvcScreensNodeType.SortScreenByAscendingScreenNum);

            int startupScreenNumber = 0;
            result = PvcPrjOrgService.GetStartupScreenNumber(out startupScreenNumber);
            // The hierarchy is updated only when the service returns the startup number
            // successfully.
            if (result)
            {
                // If startup screen, is same as deleting screen.
                if (parentNode is PvcScreensNode)
                {
                    // The folder label is reset to the localized Screens text.
                    string screensNodeName = ShellAndIFRes.Screens;
                    ((PvcScreensNode)parentNode).SetEditLabel(screensNodeName);

                    // The first remaining child with the startup number is used. If none has it,
                    // the hierarchy is not updated. The cast throws if any child's tag is not
                    // PvcScreenNodeProperties.
                    IAcfTreeNode screenNode = ((PvcScreensNode)parentNode).Nodes.
                        FirstOrDefault(x => ((PvcScreenNodeProperties)x.Selection.Tag).ScreenNum == startupScreenNumber);

                    // The startup node's hierarchy and item id are passed so the service records
                    // which tree item is the startup screen.
                    if (screenNode != null)
                        PvcPrjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy.II_STARTUPSCRN,
                		 screenNode.Hierarchy as IVsHierarchy, screenNode.ItemId);
                }
            }

            // Both the parent and its remaining children are redrawn after the removal.
            parentNode.Refresh();
            parentNode.RefreshChildren();
        }

        /// <summary>
        /// This follows the delete query, but without the screen-count rule: every screen except
        /// 1001 and 1002 can become the startup screen.
        /// </summary>
        private void cmdPanelViewComponent_SetStartupScreenCommand_Query(IAcfTreeNode node, ref AcfCommandStatus status, ref string text)
        {
            status = AcfCommandStatus.DISABLED;
            PvcScreenNodeProperties screenProperties = node.Selection.Tag as PvcScreenNodeProperties;
            if (screenProperties == null)
            {
                return;
            }

            // Don't allow set startup screen for default screens.
            switch (screenProperties.ScreenNum)
            {
                case 1001:
                case 1002:
                    break;

                default:
                    status = AcfCommandStatus.ENABLED;
                    break;
            }

            text = ShellAndIFRes.StartupScreen;
        }

        /// <summary>
        /// The previous startup number is read before SetStartupScreen runs. The loop below needs
        /// it to find the old startup node.
        /// </summary>
        private void cmdPanelViewComponent_SetStartupScreenCommand_Invoke(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService PvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PvcPrjOrgService == null)
                return;

            if (!PvcPrjOrgService.IsApplicationOpen())
                return;

            // Get existing startup Screennumber
            int startupScreenNumber = 0;
            PvcPrjOrgService.GetStartupScreenNumber(out startupScreenNumber);

            int screenNum = 0;
            PvcScreenNodeProperties screenNodeProp = acfNode.Selection.Tag as PvcScreenNodeProperties;
            // If the tag is not screen properties, no startup screen is set, but the loop below
            // still runs.
            if (screenNodeProp != null)
            {
                screenNum = screenNodeProp.ScreenNum;
                PvcPrjOrgService.SetStartupScreen(screenNum);

                if (acfNode.Parent is PvcScreensNode)
                {
                    string screensNodeName = ShellAndIFRes.Screens;
                    ((PvcScreensNode)acfNode.Parent).SetEditLabel(screensNodeName);
                }
            }

            // Update for icon to get displayed correctly.
            IAcfTreeNode screensNode = acfNode.Parent as PvcScreensNode;
            // A parent that is not a PvcScreensNode ends the method here.
            if (screensNode == null)
                return;

            // Only the child whose number equals the previous startup number is touched. If the
            // user picks the current startup screen again, that same node is the one visited.
            foreach (IAcfTreeNode node in screensNode.Nodes)
            {
                PvcScreenNodeProperties screenNodeProperties = node.Selection.Tag as PvcScreenNodeProperties;
                if (screenNodeProperties != null &&
                    screenNodeProperties.ScreenNum == startupScreenNumber)
                {
                    // Assigning the same value leaves the name unchanged; the only effect is
                    // whatever the Name setter does on assignment.
                    screenNodeProperties.Name = screenNodeProperties.Name;
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the clicked node carries screen properties. The editor opens
        /// first, and then the node is recorded under the screens-folder hierarchy slot.
        /// </summary>
        private void PanelViewComponentScreenNodeType_OnDoubleClick(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService PvcPrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PvcPrjOrgService == null)
                return;

            object tag = acfNode.Selection.Tag;
            PvcScreenNodeProperties screen = tag as PvcScreenNodeProperties;

            if (screen == null)
                return;

            // Launch Screen Editor
            PvcPrjOrgService.ShowScreen(screen.ScreenNum);

            PvcPrjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy.II_SREENSFOLDER,
                acfNode.Hierarchy as IVsHierarchy, acfNode.ItemId);
        }

        /// <summary>
        /// The single parent GUID places screen nodes only under the screens folder node type.
        /// </summary>
        public override Guid[] Parents
        {
            get { return new Guid[] { VSCT.GuidPvcScreensNode }; }
        }

        /// <summary>
        /// This override adds no children when a parent builds; screen nodes come from AddPvcScreen
        /// instead.
        /// </summary>
        protected override void OnParentBuild(
            IAcfTreeNode parentNode,
            IAcfTreeNodeFactory factory)
        {
            return;
        }

        /// <summary>
        /// The method returns false if there is no screens child, if the name is taken, or if the
        /// factory does not return a PvcScreenNode. It returns true once the node is added and the
        /// library is updated.
        /// </summary>
        public bool AddPvcScreen(IAcfTreeNode acfPvcNode,ScreenInfo screenInfo)
        {
            IAcfTreeNode treeNode = acfPvcNode;
            IAcfTreeNodeFactory FactoryScreenNode = null;

            //Look for Screens Child node
            if (treeNode.Nodes.Count > 0)
            {
                foreach (IAcfTreeNode child in treeNode.Nodes)
                {
                    // The match is on the exact full type name, so a subclass of PvcScreensNode
                    // does not match. If several children match, the last one's factory is used.
                    if (child.GetType().ToString().Equals("SELDALOR.PVC.vsx.Nodes.PvcScreensNode"))
                    {
                        // Now we are at screen node, get the factory to build screen nodes.
                        // The factory node type is PvcScreenNodeType
                        FactoryScreenNode = child.GetFactory(
                            VSCT.GuidPvcScreenNode);
                    }
                }
            }

            if (FactoryScreenNode == null)
                return false;

            string name = screenInfo.DisplayName;

            // Uniqueness is checked among acfPvcNode's direct children, not among the screen nodes
            // under the screens child.
            if (!IsNameUnique(acfPvcNode, name))
            {
                return false;
            }

            // The properties are filled in before AddChildNode, so the new node is built with its
            // name, number and id already set.
            PvcScreenNodeProperties screenProperties = new PvcScreenNodeProperties();
            screenProperties.Name = name;
            screenProperties.ScreenNum = screenInfo.ScreenNum;
            screenProperties.Id = screenInfo.Id;

            // PvcScreenNode calls the OnBuild() method in his base class then this method is called.
            IAcfTreeNode nodeScreen = (FactoryScreenNode.AddChildNode(null, screenProperties) as AcfTreeNode);
            if (nodeScreen == null)
            {
                return false;
            }

            PvcScreenNode pvcScreenNode = nodeScreen as PvcScreenNode;
            if (pvcScreenNode == null)
            {
                return false;
            }

            // Name and unique id both take the display name. The casts below throw a
            // NullReferenceException if CamProject is not a PvcLibrary; otherwise the library
            // keeps this node as its PvcScreenNode and is marked dirty.
            pvcScreenNode.Name = name;
            pvcScreenNode.SetUniqueID(name);

            (acfPvcNode.Selection.CamProject as PvcLibrary).PvcScreenNode = pvcScreenNode;
            (acfPvcNode.Selection.CamProject as PvcLibrary).IsDirty = true;
            return true;
        }

        /// <summary>
        /// This is a linear scan that uses case-sensitive string equality. For example, a child
        /// captioned "Main" rejects "Main" but allows "main".
        /// </summary>
        private bool IsNameUnique(IAcfTreeNode acfProjectNode, string name)
        {
            foreach (IAcfTreeNode child in acfProjectNode.Nodes)
            {
                if ((child.UniqueId == name) || (child.Caption == name))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The default style is keyed by the same GUID that identifies screen nodes.
        /// </summary>
        public override Guid StyleDefault
        {
            get { return VSCT.GuidPvcScreenNode; }
        }
    }
    #endregion
}
