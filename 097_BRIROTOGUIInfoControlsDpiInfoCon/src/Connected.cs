using System.Windows.Forms;
using System.ComponentModel;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI;

using BRIROTO.GUI.InfoControls.DpiInfoControls.Properties;
using System.Drawing;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    #pragma warning disable 1587
    /// <summary>
    /// A Label derived control for displaying a device's connection status.
    /// </summary>
    #pragma warning restore 1587
    public class Connected : Label
    {
        private INode deviceRootNode;

        private IContainer components;

        #region --- Constructor ---
        /// <summary>
        /// Initializes a new instance of the <see cref="Connected"/> class.
        /// </summary>
        public Connected()
        {
            InitializeComponent();
        }
        #endregion

    
        /// <summary>
        /// Gets/Sets DeviceRootNode.
        /// </summary>
        public INode DeviceRootNode
        {
            get
            {
                return deviceRootNode;
            }
            set
            {
                // Setting null keeps the last text and color; only a non-null node refreshes.
                deviceRootNode = value;

                if (deviceRootNode != null)
                {
                    RefreshText();
                }
            }
        }



        #region --- Private Methods ---

        /// <summary>
        /// Refreshes the text displayed on control.
        /// </summary>
        public void RefreshText()
        {
            if (DeviceRootNode == null)
                return;

            // Check to see if we have a connection
            if (DeviceRootNode.Connection.IsConnected)
            {
                Text = Resources.Connected_Connected;
                BackColor = Color.LightGreen;
            }
            else
            {
                // Transparent lets the parent's background show when not connected.
                Text = Resources.Connected_NotConnected;
                BackColor = Color.Transparent;
            }
        }
        #endregion

        #region --- Disposal ---
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region --- Designer ---
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Connected));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion
    }
}
