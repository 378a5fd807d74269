/*
 * Defines the tree node type for tag nodes: it creates PvcTagNode instances, gives them their
 * context menu, and allows them only under a PvcNode. A double-click first makes sure that the
 * PvcNode's application is loaded, then asks the PVcPrjOrg service to open the tag editor.
 * AddPvcTagNode adds a tag node, named from a resource string, under a PvcNode. It refuses when a
 * child already has that name or id, and otherwise registers the new node on the PvcLibrary and in
 * the service's node hierarchy.
 */
namespace SELDALOR.PVC.vsx.Nodes
{
   using System;
   using System.Runtime.InteropServices;
   using ZalveLia.Acf.Control;
   using ZalveLia.Acf.Core.Authoring;
   using ZalveLia.Acf.ProjectType.Concrete;
   using ZalveLia.Acf.ProjectType.Core.Authoring;
   using ZalveLia.Acf.Vsx.Base;
   using Microsoft.VisualStudio.Shell;
   using Microsoft.VisualStudio.Shell.Interop;
   using PvcGlobalization = SELDALOR.PVC.Globalization;
   using SELDALOR.ShellInterop;
   using JALROTIX.PVcPrjOrgPackage.Interfaces;

    [GuidAttribute("1490EE48-ABA8-451a-85B6-DDB56F411662")]
   public class PvcTagNodeType : AcfTreeNodeType
   {
      public PvcTagNodeType()
      {
      }

      public override Guid ContextMenuGuid
      {
         get
         {
            return VSCT.GuidPvcVsxCmdSet;
         }
      }

      public override Int32 ContextMenuId
      {
         get
         {
            return (VSCT.IDMX_PanelViewComponent_TagNode);
         }
      }

      public override AcfTreeNode CreateAcfTreeNode()
      {
         return new PvcTagNode();
      }

      public override void InitCommands()
      {
         this.Service.GetNodeType(VSCT.GuidPvcTagNode);
         this.OnDoubleClick += PanelViewComponentTagNodeType_OnDoubleClick;
      }

      /// <summary>
      /// Does nothing when the service is absent, the node has no parent, the parent's type is not
      /// a PvcNodeType, or loading the application fails.
      /// </summary>
      void PanelViewComponentTagNodeType_OnDoubleClick(ZalveLia.Acf.Core.Authoring.IAcfTreeNode acfNode)
      {
         IPVcPrjOrgService PVcPrjOrg;
         PVcPrjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
         if (PVcPrjOrg == null)
            return;

         if (acfNode.Parent == null)
            return;

         bool loaded = false;

         IAcfTreeNode PvcNode = acfNode.Parent;

         PvcNodeType PvcNodeType = PvcNode.NodeType as PvcNodeType;
         if (PvcNodeType != null)
         {
            loaded = PvcNodeType.EnsurePvcApplicationLoaded(PvcNode);
         }

         if (loaded == true)
            PVcPrjOrg.OpenTagEditor();
      }

      public override Guid[] Parents
      {
         get
         {
            return new Guid[] { VSCT.GuidPvcNode };
         }
      }

      protected override void OnParentBuild(ZalveLia.Acf.Core.Authoring.IAcfTreeNode parentNode, ZalveLia.Acf.Core.Authoring.IAcfTreeNodeFactory factory)
      {
         // Nothing to do
      }

      /// <summary>
      /// Returns false without adding anything when the name is taken or no tag node is created,
      /// and true once the node is registered.
      /// </summary>
      public bool AddPvcTagNode(ZalveLia.Acf.Core.Authoring.IAcfTreeNode acfPvcNode)
      {
         string name = PvcGlobalization.ShellAndIFRes.Tags;
         string uniqueName = name;

         // Because the name is fixed, a second call on the same PvcNode finds the first tag node
         // and returns false, so this method adds at most one tag node per PvcNode.
         if (IsNameUnique(acfPvcNode, uniqueName) == false)
            return false;

         PvcTagNodeProperties properties = new PvcTagNodeProperties();
         properties.Name = uniqueName;
         IAcfTreeNodeFactory factory = acfPvcNode.GetFactory(VSCT.GuidPvcTagNode);

         if (factory == null)
            return false;

         AcfTreeNode acfNode = factory.AddChildNode(null, properties) as AcfTreeNode;


         if (acfNode == null)
            return false;

         PvcTagNode acfTagNode = acfNode as PvcTagNode;
         if (acfTagNode == null)
            return false;

         acfTagNode.Name = uniqueName;
         // Name and UniqueId get the same string, and IsNameUnique checks against both.
         acfTagNode.SetUniqueID(uniqueName);

         ((PvcLibrary)acfPvcNode.Selection.CamProject).PvcTagNode = acfTagNode;
         ((PvcLibrary)acfPvcNode.Selection.CamProject).IsDirty = true;

         // The service is told about the new node in the direction from the project tree to its
         // own hierarchy; if the service is missing, the node still counts as added.
         IPVcPrjOrgService PVcPrjOrg;
         PVcPrjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
         if (PVcPrjOrg != null)
         {
            PVcPrjOrg.UpdateNodeHierarchy(PVcNodeHierarchy.AcfToPvcPrjOrg, acfTagNode.Hierarchy as Microsoft.VisualStudio.Shell.Interop.IVsHierarchy, acfTagNode.ItemId);
         }
         return true;
      }

      private bool IsNameUnique(ZalveLia.Acf.Core.Authoring.IAcfTreeNode acfProjectNode, string name)
      {
         // Checks only direct children, comparing both UniqueId and Caption by ordinal,
         // case-sensitive string equality.
         foreach (IAcfTreeNode itrNode in acfProjectNode.Nodes)
         {
            if (itrNode.UniqueId == name || itrNode.Caption == name)
               return false;
         }

         return true;
      }

      public override Guid StyleDefault
      {
         get
         {
            return VSCT.GuidPvcTagNode;
         }
      }
   }
}
