/*
 * Holds a node kind together with a Visual Studio hierarchy and item id that locate the node. Only
 * the kind is set by the constructor, and the other two are assigned through their properties
 * afterwards.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using Microsoft.VisualStudio.Shell.Interop;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces
{
    public class PVcNodeHierarchyInfo 
    {

        #region Variables
        private PVcNodeHierarchy _NodeType;
        private IVsHierarchy _Hierarchy;
        private uint _ItemId;
        #endregion Variables

        #region Properties
        public PVcNodeHierarchy NodeType
        {
            get { return (_NodeType); }
            set { _NodeType = value; }
        }
        public IVsHierarchy Hierarchy
        {
            get { return (_Hierarchy); }
            set { _Hierarchy = value; }
        }
        public uint ItemId
        {
            get { return (_ItemId); }
            set { _ItemId = value; }
        }
        #endregion Properties

        #region Instantiation

        public PVcNodeHierarchyInfo(PVcNodeHierarchy NodeType)
        {
            _NodeType = NodeType;
            // Until they are assigned, Hierarchy is null and ItemId is zero, so a caller reading
            // them early gets these defaults.
            _Hierarchy = null;
            _ItemId = 0;
        }

        #endregion Instantiation
    }
}
