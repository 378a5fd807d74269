// Stand-in for the FenleRo driver's browse control (the ActiveX control and its interop wrapper)
// and for its topology objects: a tree of the simulated drivers and devices that raises SelChanged.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FenleRo.Driver;
using RSTop;

namespace RSTop
{
    public interface ITopologyPath
    {
        int Count { get; }
        object End { get; }
        object NextToEnd { get; }
    }

    public interface ITopologyDevice
    {
        string Name { get; }
        string get_Type(bool asString);
    }

    public interface IRSTopologyBus
    {
        void GetClassID(out Guid classId);
    }
}

namespace AxRSWHOLib
{
    public class _DRSWhoEvents_SelChangedEvent
    {
    }

    public delegate void _DRSWhoEvents_SelChangedEventHandler(object sender, _DRSWhoEvents_SelChangedEvent e);

    public class AxRSWho : UserControl, ISupportInitialize
    {
        private readonly TreeView m_tree = new TreeView();

        public AxRSWho()
        {
            m_tree.Dock = DockStyle.Fill;
            m_tree.HideSelection = false;
            m_tree.AfterSelect += (s, e) => { var handler = SelChanged; if (handler != null) handler(this, new _DRSWhoEvents_SelChangedEvent()); };
            Controls.Add(m_tree);
            var workstation = m_tree.Nodes.Add(Environment.MachineName);
            workstation.Tag = new Element(null, Environment.MachineName, BrowseNodeKind.Workstation);
            foreach (string driver in SimulatedNetwork.DriverNames)
            {
                var bus = workstation.Nodes.Add(driver);
                bus.Tag = new Element(driver, driver, BrowseNodeKind.Bus);
                foreach (var device in SimulatedNetwork.GetDevices(driver))
                {
                    var node = bus.Nodes.Add(device.Address + ", " + device.ProductName);
                    node.Tag = new Element(driver + "\\" + device.Address, device.ProductName, BrowseNodeKind.Device);
                }
            }
            m_tree.ExpandAll();
        }

        public event _DRSWhoEvents_SelChangedEventHandler SelChanged;

        public object OcxState { get; set; }
        public bool BrowseEnabled { get; set; }
        public int ViewStyle { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public string GetPathStringToSelection()
        {
            var node = m_tree.SelectedNode;
            return node == null || ((Element)node.Tag).Kind != BrowseNodeKind.Device ? string.Empty : ((Element)node.Tag).Path;
        }

        public string GetOnlineNameToSelection()
        {
            var node = m_tree.SelectedNode;
            return node == null ? string.Empty : ((Element)node.Tag).Name;
        }

        public object GetPathToSelection()
        {
            var node = m_tree.SelectedNode;
            if (node == null)
                return null;
            var path = new TopologyPath();
            for (var n = node; n != null; n = n.Parent)
                path.Elements.Insert(0, n.Tag);
            return path;
        }

        public void SetSelectionFromPathString(string path)
        {
            foreach (TreeNode bus in m_tree.Nodes[0].Nodes)
            {
                var match = bus.Nodes.Cast<TreeNode>().FirstOrDefault(n => string.Equals(((Element)n.Tag).Path, path, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                    m_tree.SelectedNode = match;
            }
        }

        private enum BrowseNodeKind { Workstation, Bus, Device }

        private class Element : ITopologyDevice, IRSTopologyBus
        {
            public readonly string Path;
            public readonly BrowseNodeKind Kind;

            public Element(string path, string name, BrowseNodeKind kind)
            {
                Path = path;
                Name = name;
                Kind = kind;
            }

            public string Name { get; private set; }

            public string get_Type(bool asString)
            {
                return (Kind == BrowseNodeKind.Workstation ? BRIROTO.Comm.FenleRo.NativeMethods.WORKSTATION_GUID : BRIROTO.Comm.FenleRo.NativeMethods.DEVICE_GUID).ToString("B");
            }

            public void GetClassID(out Guid classId)
            {
                classId = Kind == BrowseNodeKind.Bus ? SimulatedNetwork.EthernetIpBus : Guid.Empty;
            }
        }

        private class TopologyPath : ITopologyPath
        {
            public readonly System.Collections.Generic.List<object> Elements = new System.Collections.Generic.List<object>();
            public int Count { get { return Elements.Count; } }
            public object End { get { return Elements[Elements.Count - 1]; } }
            public object NextToEnd { get { return Elements.Count > 1 ? Elements[Elements.Count - 2] : null; } }
        }
    }
}
