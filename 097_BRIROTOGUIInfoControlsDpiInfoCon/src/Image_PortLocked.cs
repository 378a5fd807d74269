using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Class for showing a security lock with the port for Dpi Devices, this will also show the write enable result
    /// </summary>
    public class Image_PortLocked : PictureBox
    {
        /// <summary>
        /// Last write-enable value acted on; used to skip repeated updates.
        /// </summary>
        private KindredData<DpiWriteEnable> m_last;
        private TimedUpdates m_updates;
        private IDpiNode dpiRootNode;
        private ThreadInvoker m_mainInvoker;
        private System.ComponentModel.IContainer components;
        private ToolTip toolTip1;

        public Image_PortLocked()
        {
            InitializeComponent();
            m_mainInvoker = ThreadInvoker.Current;
            m_updates = new TimedUpdates(new System.TimeSpan(0, 0, 5), MessagePriority.Background, DataInvalidation.HardReadWrite, CallbackData.Data, CallbackFrequency.ChangesOnly);
            m_updates.Update += WriteMaskUpdate;
            m_updates.StartUpdates();
        }

        /// <summary>
        /// Event that occurs when the write lock state has changed
        /// </summary>
        public event System.EventHandler<System.EventArgs> WriteMaskChanged;

        /// <summary>
        /// Update handler for if the dpi devices WriteMask has Changed
        /// </summary>
        private void WriteMaskUpdate(object sender, TimedUpdateEventArgs e)
        {
            // Only the first update is looked at; empty or failed reads leave the icon unchanged.
            if (e.CurrentUpdates.Count == 0 || !e.CurrentUpdates[0].UpdateSuccessful)
                return;
            KindredData<DpiWriteEnable> changedData = e.CurrentUpdates[0].Data as KindredData<DpiWriteEnable>;
            //If the lastread and the current read data are equal determine if the new Data is just the writemask 
            bool dataEqual = Equals(changedData, m_last);
            if(dataEqual && m_last.IsNotNull() && changedData.IsNotNull() && ((m_last.Value_Data.WriteResult is OnlyClearFaultsResult && !(changedData.Value_Data.WriteResult is OnlyClearFaultsResult)) || (!(m_last.Value_Data.WriteResult is OnlyClearFaultsResult) && changedData.Value_Data.WriteResult is OnlyClearFaultsResult)))
            {
                dataEqual = false;
            }
            if(dataEqual)
                return;
            m_last = changedData;
            // The icon is driven by the node's last read, not by changedData.
            m_mainInvoker.BeginThreadInvoke(new System.Action<bool>(UpdateImage), dpiRootNode.WriteEnabled.LastRead.Value_Data.CanWrite);
            // Raised after the UI update is queued, so listeners may run before the image changes.
            ThreadInvoker.InvokeEvent(WriteMaskChanged, this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Set Root IDpiNode for the current DPI model, this will also update the MaskWrite  Image
        /// </summary>
        public INode DeviceRootNode
        {
            get { return dpiRootNode; }
            set
            {
                // Nodes that are not IDpiNode become null, which hides the padlock.
                dpiRootNode = value as IDpiNode;
                RefreshNodeData();
            }
        }

        /// <summary>
        /// Indicator if the port is write locked or not.
        /// </summary>
        public bool IsWriteLocked
        {
            get
            {
                if (dpiRootNode == null)
                    return false;
                // Null node reports not locked.
                return !dpiRootNode.WriteEnabled.LastRead.Value_Data.CanWrite;
            }
        }

        /// <summary>
        /// Re-read the values from scratch, soft - write and hardware
        /// </summary>
        public void RefreshNodeData()
        {
            // Icon is hidden first; if the node is missing or disconnected it stays hidden and no
            // polling is set up.
            Image = null;
            Enabled = false;
            m_updates.ReadUpdates.Clear();
            if (dpiRootNode == null)
                return;
            if (dpiRootNode.Connection.IsConnected)
            {
                // Shows the padlock at once from cached data rather than waiting up to five
                // seconds for the first poll.
                if (!dpiRootNode.WriteEnabled.LastRead.Value_Data.CanWrite)
                    UpdateImage(false);
                m_updates.ReadUpdates.Add(dpiRootNode.WriteEnabled);
                m_updates.StartUpdates();
            }
        }

        /// <summary>
        /// Update the image depending on if the device is write enabled or not
        /// </summary>
        public void UpdateImage(bool bWriteEnabled)
        {
            // Writable hides the icon and disables it so clicks do nothing; locked shows a 16x16
            // padlock that can be clicked.
            if (bWriteEnabled)
            {
                Image = null;
                Enabled = false;
                return;
            }
            using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.PadlockClosed, new System.Drawing.Size(16, 16)))
            {
                Image = icon.ToBitmap();
                Enabled = true;
            }
        }

        /// <summary>
        /// Click Handler for the icon
        /// </summary>
        private void Image_PortLocked_Click(object sender, System.EventArgs e)
        {
            // Only a locked port shows the dialog with the write result explaining the lock.
            if (!dpiRootNode.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                using (ResultInfoForm result = new ResultInfoForm(dpiRootNode.WriteEnabled.LastRead.Value_Data.WriteResult, string.Empty, ResultMessageBoxButtons.OK, System.Drawing.SystemIcons.Warning))
                {
                    result.ShowDialog();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
            if (disposing && m_updates != null)
                m_updates.Dispose();
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Image_PortLocked));
            toolTip1 = new ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            SuspendLayout();
            BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this, "$this");
            toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            Click += Image_PortLocked_Click;
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            ResumeLayout(false);
        }

    }
}
