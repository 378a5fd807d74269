using BRIROTO.DataModel;

namespace BRIROTO.GUI.IBaseUserControl
{
    /// <summary>
    /// Values after Creating are numbered in order from 2.
    /// </summary>
    public enum NodeState
    {
        Undefined = 0,
        Creating,

        // online/offline for the node, generic terminology instead of TaskState
        Offline,
        Online,
        Faulted,

        // a node that is a child of another node
        Child,

        // the drive device manager's (159) states: loading from a file, connecting, and its name for Faulted
        Loading,
        Connecting,
        Fault = Faulted,
    }

    public interface IHostNodeInfo
    {
        string Name { get; set; }
        NodeState State { get; set; }

        INode RootNode { get; set; }
    }

}
