/*
 * Defines the tree-node type for the alarm node that sits under a PVC node in the project tree: it
 * supplies the node's context menu, creates PvcAlarmNode instances and reacts to double-clicks. A
 * double-click goes through the global IPVcPrjOrgService, asks the parent's PvcNodeType to make
 * sure the PVC application is loaded, and opens the alarm editor only if that succeeds.
 * AddPvcAlarmNode creates the alarm child through the parent's factory and names it from a
 * localized resource. It then records the node on the owning PvcLibrary, marks that library dirty
 * and reports the new hierarchy item to the same service.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using System;
using System.Xml;

using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Core.Frameworks;
using ZalveLia.Acf.ProjectType.Concrete;
using ZalveLia.Workbench.Aam;
using SELDALOR.PVC.Globalization;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using Microsoft.VisualStudio.Shell.Interop;

namespace SELDALOR.PVC.vsx.Nodes
{
    /// <summary>
    /// The attribute value equals VSCT.GuidPvcAlarmNodeString, so this type's COM GUID is the same
    /// GUID it passes to GetFactory and returns from StyleDefault.
    /// </summary>
    [Guid("06ECCDE1-A15E-4664-AD4B-02DBDB0E8399")]
    public class PvcAlarmNodeType : AcfTreeNodeType
    {
		public PvcAlarmNodeType() 
        {
		}

		public override System.Guid ContextMenuGuid 
        {
			get { return VSCT.GuidPvcVsxCmdSet; }
		}

		public override int ContextMenuId 
        {
			get { return VSCT.IDMX_PanelViewComponent_AlarmNode; }
		}

        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new PvcAlarmNode();
        }

        /// <summary>
        /// Subscribes the double-click handler to the base event; every call adds another
        /// subscription, so calling this twice makes one double-click run the handler twice.
        /// </summary>
        public override void InitCommands()
        {
            IAcfSystemService acfService = Service;

            IAcfNodeType acfNodeType = acfService.GetNodeType(VSCT.GuidPvcAlarmNode);
            base.OnDoubleClick += new TreeNodeCommandInvokeHandler(PanelViewComponentAlarmNodeType_OnDoubleClick);
        }
        /// <summary>
        /// Each check returns silently on failure, in this order: the service must exist, the node
        /// must have a parent, the parent's type must be a PvcNodeType, and
        /// EnsurePvcApplicationLoaded must return true before OpenAlarmEditor is called.
        /// </summary>
        private void PanelViewComponentAlarmNodeType_OnDoubleClick(IAcfTreeNode acfNode)
        {
            IPVcPrjOrgService service = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (service == null)
            {
                return;
            }

            if(acfNode.Parent == null)
            {
                return;
            }

            bool bValid = false;
            IAcfTreeNode parentNode = acfNode.Parent;
            PvcNodeType parentNodeType = parentNode.NodeType as PvcNodeType;
            if (parentNodeType != null)
            {
				bValid = parentNodeType.EnsurePvcApplicationLoaded(parentNode);
            }
            if (bValid)
            {
                service.OpenAlarmEditor();
            }
        }

        public override Guid[] Parents 
        {
			get { return new Guid[] { VSCT.GuidPvcNode }; }
		}

        /// <summary>
        /// Adds nothing while the parent builds; in this type the alarm node is created through
        /// AddPvcAlarmNode.
        /// </summary>
        protected override void OnParentBuild(IAcfTreeNode parentNode, IAcfTreeNodeFactory factory)
        {
        }

        /// <summary>
        /// Returns false with no change when a direct child already uses the caption, or when no
        /// factory exists for the alarm GUID. It also returns false when the created node is not an
        /// AcfTreeNode or not a PvcAlarmNode. It returns true only after the node has been named,
        /// stored on the library and reported to the service.
        /// </summary>
        public bool AddPvcAlarmNode(IAcfTreeNode acfPvcNode)
        {
            string name = ShellAndIFRes.Alarms;
            string caption = name;
            if (IsNameUnique(acfPvcNode, caption) == false)
            {
                return false;
            }

            PvcAlarmNodeProperties properties = new PvcAlarmNodeProperties();
            properties.Name = caption;

			IAcfTreeNodeFactory factory = acfPvcNode.GetFactory(VSCT.GuidPvcAlarmNode);
			if (factory == null)
			{
                return false;
			}

            AcfTreeNode acfAlarmNode = factory.AddChildNode(null, properties) as AcfTreeNode;
            if (acfAlarmNode == null)
			{
                return false;
            }

            PvcAlarmNode alarmNode = acfAlarmNode as PvcAlarmNode;
            if (alarmNode == null)
            {
                return false;
            }

            // Update Node Name
            alarmNode.Name = caption;
            // The unique ID gets the same localized caption that IsNameUnique compares, so a
            // second call on the same parent finds the existing node and returns false.
            alarmNode.SetUniqueID(caption);
            (acfPvcNode.Selection.CamProject as PvcLibrary).PvcAlarmNode = alarmNode;
            (acfPvcNode.Selection.CamProject as PvcLibrary).IsDirty = true;
            IPVcPrjOrgService service = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (service != null)
            {
                service.UpdateNodeHierarchy(PVcNodeHierarchy.DataTag, alarmNode.Hierarchy as IVsHierarchy, alarmNode.ItemId);
            }
			return true;
        }
        /// <summary>
        /// Scans only direct children; a match on either UniqueId or Caption counts as a clash, and
        /// an empty Nodes collection yields true.
        /// </summary>
        private bool IsNameUnique(IAcfTreeNode acfProjectNode, string name)
        {
			foreach (IAcfTreeNode acfScreenNode in acfProjectNode.Nodes)
			{
				if (acfScreenNode.UniqueId == name ||
					acfScreenNode.Caption == name)
				{
					return false;
				}
			}
            return true;
        }
		public override System.Guid StyleDefault {
			get { return VSCT.GuidPvcAlarmNode; }
		}
     }
}
