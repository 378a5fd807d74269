/*
 * Defines the tree node type for the PVc project. It takes its style and context menu ids from
 * VSCT constants and creates PvcProjectNode instances for the tree.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

using ZalveLia.Acf.ProjectType.Views;
using System.Runtime.InteropServices;

using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.ProjectType.TreeNodes;

namespace SELDALOR.PVC.vsx.Nodes
{
    /// <summary>
    /// The fixed Guid attribute gives this node type a constant identity.
    /// </summary>
    [Guid("86389958-dd40-40fe-9aef-7af661668b92")]
    public class PvcProjectNodeType : NodeTypeProject
    {
        public PvcProjectNodeType()
            : base()
        {
 
        }

        public override Guid StyleDefault
        {
            get { return VSCT.GuidPvcProjectStyle; }
        }

        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new PvcProjectNode();
        }

                public override Guid ContextMenuGuid
        {
            get { return VSCT.GuidPvcProjectMenuCmdSet; }
        }

        public override int ContextMenuId
        {
            get { return VSCT.IdmxPvcProjectNode; }
        }
    }

    public class PvcProjectNode : NodeProject
    {
        #region Constructor
        public PvcProjectNode()
        {
        }
        #endregion

        /// <summary>
        /// Returns null, so a selected project node supplies no property object.
        /// </summary>
        public override object GetPropertyObject()
        {
            return null;
        }
    }
}
