using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.DeviceManagement;
using BRIROTO.DataModel;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// The project tree's node of one drive device. RADeviceNodeType creates it with the device's
    /// RADeviceNodeInfo, which the node's selection carries.
    /// </summary>
    public class RADeviceNode : AcfTreeNode, IAcfDeviceNode
    {
        public RADeviceNodeInfo DeviceNodeInfo
        {
            get { return this.Selection.Tag as RADeviceNodeInfo; }
        }

        public override string Caption
        {
            get { return this.DeviceNodeInfo == null ? base.Caption : this.DeviceNodeInfo.Caption; }
        }

        /// <summary>
        /// A device that is still being created or saved can't be deleted.
        /// </summary>
        public bool CanDeleteItem()
        {
            RADeviceNodeInfo info = this.DeviceNodeInfo;
            return info != null && !info.Creating && !info.Saving;
        }

        /// <summary>
        /// Writes the device loaded from an older file back to its file in the current format.
        /// </summary>
        public void SaveUpgradedFile()
        {
            RADeviceNodeInfo info = this.DeviceNodeInfo;
            string fileName = info.FullFileNameNoExtension + Node.NativeFileExtension;
            info.RootNode.Save(fileName);
            info.LastSavedFileName = fileName;
        }
    }
}
