/*
 * A Windows Forms button that connects to or disconnects from the device behind a DSI node, and
 * shows which of the two a click will do. Setting DeviceRootNode checks the node type and calls
 * RefreshData, which picks the text, image and tooltip from the connection's online and connected
 * flags. A click picks Connect or Disconnect by whether the connection is the
 * Connection_Unconnected instance. Before a disconnect it runs the OnBeforeDisconnect handlers,
 * and any one of them can stop it. Win32Window and CallWhenNodeChange are passed into those calls,
 * so they should be set before the user clicks.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.GUI.Correlation.DsiScreens;
using BRIROTO.GUI.InfoControls.DsiInfoControls.Properties;
using ToolTip = System.Windows.Forms.ToolTip;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls
{
    public class ConnectButton:Button, IBaseConnectButton
    {
        private IWin32Window m_Win32Window;
        public IWin32Window Win32Window
        {
            get { return m_Win32Window; }
            set { m_Win32Window = value; }
        }

        private Action<Node> m_callWhenNodeChange;
        public Action<Node> CallWhenNodeChange
        {
            get { return m_callWhenNodeChange; }
            set { m_callWhenNodeChange = value; }
        }
		
        public event ResultInfoHandler OnBeforeDisconnect;

        public INode DeviceRootNode
        {
            get { return deviceRootNode; }
            set
            {
                // Null is accepted and clears the node. Any other value must be an IDsiNode,
                // because the click handler casts with "as IDsiNode"; a wrong type throws before
                // the field changes. Setting null leaves the current text and image as they are.
                if(!ReferenceEquals(value, null) && !(value is IDsiNode))
                {
                    throw new ArgumentException();
                }
                deviceRootNode = value;
                if(deviceRootNode != null)
                {
                    RefreshData();
                }
            }
        }

        public void RefreshData()
        {
            if(DeviceRootNode == null)
            {
                return;
            }
            var mytip = new ToolTip();  // informative pop-up tooltip on what happens when the button is clicked.
            // Times are in milliseconds: the tip appears after 1 s, stays 5 s, and takes 0.5 s to
            // reappear when moving between controls.
            mytip.AutoPopDelay = 5000;
            mytip.InitialDelay = 1000;
            mytip.ReshowDelay = 500;
            mytip.ShowAlways = true;

            // The label shows Disconnect only when the connection is both online and connected;
            // the click handler decides its action by a different test, a reference comparison
            // with Connection_Unconnected.Instance.
            if(DeviceRootNode.Connection.IsOnline && DeviceRootNode.Connection.IsConnected)
            {
                Text = Resources.Action_Disconnect;
                Image = Resources.Disconnect;

                mytip.SetToolTip(this, Resources.DisconnectFromTheDevice);
            }
            else
            {
                Text = Resources.Action_Connect;
                Image = Resources.Connect;
                mytip.SetToolTip(this, Resources.ConnectToTheDevice);
            }
        }

        public ConnectButton()
        {
            InitializeComponent();
            // Clearing Text after the resources are applied leaves the button without a caption
            // until RefreshData runs with a node.
            Text = string.Empty;
        }

        public ConnectButton(IUDCHost iUDCHost)
        {
            InitializeComponent();
            Text = string.Empty;

            // Only this constructor stores a host; with the parameterless one iUDCHost stays null
            // when passed to ModalProcess.Connect.
            this.iUDCHost = iUDCHost;
        }

        private void ConnectButton_Click(object sender, EventArgs e)
        {
            if(DeviceRootNode == null)
            {
                return;
            }
            var ret = ResultInfo.GetSuccessResult();
            if(ReferenceEquals(DeviceRootNode.Connection, Connection_Unconnected.Instance))
            {
                ret = ModalProcess.Connect(DeviceRootNode as IDsiNode, Win32Window, CallWhenNodeChange, iUDCHost);
            }
            else
            {
                var retInfo = ResultInfo.GetSuccessResult();
                if (OnBeforeDisconnect != null)
                {
                    // Handlers are called one by one so each returned ResultInfo can be checked;
                    // the first failure skips the remaining handlers and the disconnect.
                    foreach (ResultInfoHandler handler in OnBeforeDisconnect.GetInvocationList())
                    {
                        retInfo = handler(this, new EventArgs());
                        if(!retInfo.IsSuccess)
                        {
                            break;
                        }
                    }
                }

                if(retInfo.IsSuccess)
                {
                    ret = ModalProcess.Disconnect(DeviceRootNode as IDsiNode, true, true, Win32Window, CallWhenNodeChange);
                }
            }
            // After a veto, ret is still the initial success result, so only failures from Connect
            // or Disconnect are shown here.
            TaskManager.ShowIfError(ret, Win32Window);
        }

        private INode deviceRootNode;
        private IUDCHost iUDCHost;
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the Click handler and sets the Connect image as the default before any node is
        /// assigned.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ConnectButton));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Image = Resources.Connect;
            this.Click += new EventHandler(ConnectButton_Click);
            this.ResumeLayout(false);
        }
    }
}
