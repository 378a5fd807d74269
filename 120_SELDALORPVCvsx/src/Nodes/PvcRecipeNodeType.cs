/*
 * Describes the recipe node kind to the tree: its context menu, the one parent node type that may
 * hold it, how instances are created, and what a double-click does. AddPvcRecipeNode builds a
 * named properties object and asks the parent's factory for a child node. It then names that node,
 * gives it the same unique ID, records it on the owning PvcLibrary, marks the library dirty and
 * reports the node to the project organizer service. A double-click opens the recipe editor only
 * after the parent PVC node reports its application as loaded.
 */
using System;

using JALROTIX.PVcPrjOrgPackage.Interfaces;
using Microsoft.VisualStudio.Shell.Interop;
using ZalveLia.Acf;
using ZalveLia.Acf.Core;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.ProjectType.Concrete;
using System.Runtime.InteropServices;

namespace SELDALOR.PVC.vsx.Nodes
{
    [Guid("FA999F23-5DB7-43e0-94A9-67E07617BA3A")]
    public class PvcRecipeNodeType : AcfTreeNodeType
    {
        public override Guid ContextMenuGuid
        {
            get { return VSCT.GuidPvcVsxCmdSet; }
        }

        public override int ContextMenuId
        {
            get { return VSCT.IDMX_PanelViewComponent_RecipeNode; }
        }

        /// <summary>
        /// New instances start with an empty name and ID, which AddPvcRecipeNode fills in
        /// afterwards.
        /// </summary>
        public override AcfTreeNode CreateAcfTreeNode()
        {
            PvcRecipeNode resource = new PvcRecipeNode ();
            return resource;
        }

        public override void InitCommands()
        {
            this.Service.GetNodeType(VSCT.GuidPvcRecipeNode);
            // Double-clicks reach the handler only after InitCommands has run.
            this.OnDoubleClick += new TreeNodeCommandInvokeHandler(PanelViewComponentRecipeNodeType_OnDoubleClick);           
        }

        /// <summary>
        /// Returns silently if the organizer service is missing, the node has no parent, or the
        /// parent's type is not PvcNodeType; otherwise the editor opens only when
        /// EnsurePvcApplicationLoaded returns true.
        /// </summary>
        private void PanelViewComponentRecipeNodeType_OnDoubleClick(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService service = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null == service)
            {
                return;
            }

            if (null == acfNode.Parent)
            {
                return;
            }

            bool bIsPVcApplicationLoaded = false;
            IAcfTreeNode parentNode = acfNode.Parent;
            PvcNodeType nodeType = parentNode.NodeType as PvcNodeType;
            if (null !=nodeType)
            {
                bIsPVcApplicationLoaded = nodeType.EnsurePvcApplicationLoaded(parentNode);
            }

            if (bIsPVcApplicationLoaded)
            {
                service.OpenRecipeEditor();
            }
        }

        public override Guid[] Parents
        {
            // Recipe nodes may be placed only under the PVC node type.
            get { return new Guid[] { VSCT.GuidPvcNode }; }
        }

        protected override void OnParentBuild(IAcfTreeNode parentNode, IAcfTreeNodeFactory factory)
        {
        }

        /// <summary>
        /// AddPvcRecipeNode
        /// Creates the PVC Recipe node and adds it to the PVC node.
        /// </summary>
        /// <param name="acfPvcNode">IAcfTreeNode</param>
        /// <returns>True if no problems, False if something went wrong</returns>
        public bool AddPvcRecipeNode(IAcfTreeNode acfPvcNode)
        {
            // The name and the unique ID both come from the same resource string, so a PVC node
            // can hold only one recipe node: a second call fails the uniqueness check and returns
            // false.
            string basename = Globalization.ShellAndIFRes.Recipes;
            string name = basename;
            if (!IsNameUnique(acfPvcNode, name)) return false;

            PvcRecipeNodeProperties acfProperties = new PvcRecipeNodeProperties();
            acfProperties.Name = name;                


            IAcfTreeNodeFactory acfTreeNodeFactory = acfPvcNode.GetFactory(VSCT.GuidPvcRecipeNode);
            if (acfTreeNodeFactory == null) return false;

            AcfTreeNode acfTreeNode = (acfTreeNodeFactory.AddChildNode(null, acfProperties) as AcfTreeNode);
            if (null == acfTreeNode) return false;

            PvcRecipeNode acfResourceTreeNode = (acfTreeNode as PvcRecipeNode);
            if (null == acfResourceTreeNode) return false;

            // Setting Name also marks the library dirty and writes into the properties object in
            // Selection.Tag, so the new node must already carry that object and a PvcLibrary
            // project.
            acfResourceTreeNode.Name = name;
            acfResourceTreeNode.SetUniqueID(name);                      

            // The library should know about the RecipeNode that is being added...
            ((acfPvcNode.Selection.CamProject as PvcLibrary).PvcRecipeNode) = acfResourceTreeNode;
            // The isDirty flag is used to determine whether or not we should write the PVC file.
            (acfPvcNode.Selection.CamProject as PvcLibrary).IsDirty = true;
            // If the service is missing, the hierarchy update is skipped, but the method still
            // returns true.
            IPVcPrjOrgService tempService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != tempService)
            {
                tempService.UpdateNodeHierarchy(PVcNodeHierarchy.RecipeHierarchy, acfResourceTreeNode.Hierarchy as IVsHierarchy, acfResourceTreeNode.ItemId);
            }

            return true;
        }

        /// <summary>
        /// Checks direct children only. A match on either UniqueId or Caption counts as a clash,
        /// and a node without children always passes.
        /// </summary>
        private bool IsNameUnique(IAcfTreeNode acfProjectNode, string name)
        {
            foreach (IAcfTreeNode acfTreeNode in acfProjectNode.Nodes)
            {
                if ((acfTreeNode.UniqueId == name) || (acfTreeNode.Caption == name))
                {
                    return false;
                }
            }
            return true;
        }

        public override Guid StyleDefault
        {
            get { return VSCT.GuidPvcRecipeNode; }
        }
    }
}
