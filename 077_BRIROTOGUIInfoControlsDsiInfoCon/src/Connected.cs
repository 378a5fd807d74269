/*
 * Label that shows whether a device's root node is connected. It uses resource strings and a light
 * green background when connected, and a transparent background when not.
 */
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.InfoControls.DsiInfoControls.Properties;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    public partial class Connected : Label
    {
        private INode deviceRootNode;

        public Connected()
        {
            InitializeComponent();
        }

        public INode DeviceRootNode
        {
            get { return deviceRootNode; }
            set
            {
                deviceRootNode = value;
                // Assigning null stores it but skips the refresh, so the last shown state stays on
                // screen.
                if (deviceRootNode != null)
                    RefreshText();
            }
        }

        public void RefreshText()
        {
            if (DeviceRootNode == null)
                return;

            if (DeviceRootNode.Connection.IsConnected)
            {
                Text = Resources.Connected_Connected;
                BackColor = Color.LightGreen;
                return;
            }

            Text = Resources.Connected_NotConnected;
            BackColor = Color.Transparent;
        }
    }
}
