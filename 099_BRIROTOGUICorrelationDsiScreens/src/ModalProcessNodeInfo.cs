/*
 * Property bags that name a node by reference and name along with an opaque caller token; the
 * module variant adds a port number.
 */
using System;
using BRIROTO.DataModel;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    #region class ModalProcessNodeInfo
    public class ModalProcessNodeInfo
    {
        public INode Node { get; set; }
        public String NodeName { get; set; }
        public Object UserToken { get; set; }
    }
    #endregion
    #region class ModalProcessModuleInfo
    public class ModalProcessModuleInfo: ModalProcessNodeInfo
    {
        public Int32 ModulePort { get; set; }
    }
    #endregion
}
