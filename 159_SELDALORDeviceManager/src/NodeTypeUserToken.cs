/*
 * Bundles a tree node, its device info, a task and a connection into one object, with a flag for
 * creation during project open. It holds no logic, so every property is a plain get/set that stays
 * null or false until assigned.
 */
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.MainPage.MainPage;
using ZalveLia.Acf.Core.Authoring;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace SELDALOR.DeviceManager
{
    public class NodeTypeUserToken
    {
        private IAcfTreeNode m_iacfTreeNode;
        private RADeviceNodeInfo m_raDeviceNodeInfo;
        private Task m_raTask;

        public IAcfTreeNode IAcfTreeNode
        {
            get { return m_iacfTreeNode; }
            set { m_iacfTreeNode = value; }
        }

        public RADeviceNodeInfo RADeviceNodeInfo
        {
            get { return m_raDeviceNodeInfo; }
            set { m_raDeviceNodeInfo = value; }
        }

        public Task RATask
        {
            get { return m_raTask; }
            set { m_raTask = value; }
        }

        public IConnection Connection
        {
            get;
            set;
        }

        public bool CreateFromProjectOpen
        {
            get;
            set;
        }
    }
}
