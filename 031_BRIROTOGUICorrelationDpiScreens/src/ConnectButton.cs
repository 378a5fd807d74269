using System;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using System.Drawing;
using BRIROTO.StdDrive.DPI;
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
   /// <summary>
   /// A button to connect and disconnect from a DPI device
   /// </summary>
   public class ConnectButton : Button, IBaseConnectButton
   {
      /// <summary>
      /// The interface used to allow contained AppButtonUserControls to communicate with the normal GUI
      /// environment
      /// </summary>
      private IUDCHost iUDCHost;

      /// <summary>
      /// The Window to be used as the parent window.
      /// </summary>
      private IWin32Window m_Win32Window;

      /// <summary>
      /// An action to call when the device changes. Normally, this just calls the RefreshData method of the
      /// parent control, but of course this will depend on the parent.
      /// </summary>
      private Action<BRIROTO.DataModel.Node> m_callWhenNodeChange;

      /// <summary>
      /// Stores the event to call before disconnect
      /// </summary>
      private event ResultInfoHandler m_OnDisconnectBefore;

      /// <summary>
      /// The Node described in this control
      /// </summary>
      private INode deviceRootNode;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;

      /// <summary>
      /// Default constructor
      /// </summary>
      public ConnectButton()
      {
         // Text is cleared after the designer applies resources so no caption shows until
         // RefreshData sets one from the connection state.
         InitializeComponent();
         Text = String.Empty;
      }

      /// <summary>
      /// A constructor for the ConnectButton
      /// </summary>
      /// <param name="host">The host connection interface</param>
      public ConnectButton(IUDCHost host)
      {
         // Same order as the default constructor: designer setup first, then the blank caption,
         // then the host kept for Connect.
         InitializeComponent();
         Text = String.Empty;
         iUDCHost = host;
      }

      /// <summary>
      /// The Win32Window to use as the parent window.
      /// </summary>
      public IWin32Window Win32Window
      {
         get { return m_Win32Window; }
         set { m_Win32Window = value; }
      }

      /// <summary>
      /// An action to call when the device changes. Normally, this just calls the RefreshData method of the
      /// parent control, but of course this will depend on the parent.
      /// </summary>
      public Action<BRIROTO.DataModel.Node> CallWhenNodeChange
      {
         get { return m_callWhenNodeChange; }
         set { m_callWhenNodeChange = value; }
      }

      /// <summary>
      /// Event that happens before the disconnect. If the method returns failure, we won't
      /// disconnect.
      /// </summary>
      public event ResultInfoHandler OnBeforeDisconnect
      {
         add { m_OnDisconnectBefore += value; }
         remove { m_OnDisconnectBefore -= value; }
      }

      /// <summary>
      /// The Node being shown
      /// </summary>
      public INode DeviceRootNode
      {
         get { return deviceRootNode; }
         set
         {
            //First - check to see whether or not our parameter is actually able to be shown here
            if (!object.ReferenceEquals(value, null) && !(value is IDpiNode)) { throw new ArgumentException(); }

            // Null is accepted and clears the node without refreshing, so the caption and image
            // stay as they were.
            deviceRootNode = value;
            if (DeviceRootNode != null) { RefreshData(); }
         }
      }

      /// <summary>
      /// Refreshes the data in the Screen.
      /// </summary>
      public void RefreshData()
      {
         // With no node there is no connection to read, so the caption and image are left
         // unchanged.
         if (DeviceRootNode == null) { return; }

         // A new ToolTip is created on every refresh, so each call attaches another one to this
         // button.
         ToolTip supportBox = new ToolTip();
         supportBox.AutoPopDelay = 5000;
         supportBox.InitialDelay = 1000;
         supportBox.ReshowDelay = 500;
         supportBox.ShowAlways = true;


         // Both flags must be true to offer Disconnect; a connection that is online but not
         // connected still shows Connect.
         if (DeviceRootNode.Connection.IsOnline&& DeviceRootNode.Connection.IsConnected)
         {
            Text = Properties.Resources.Action_Disconnect;
            Image = Properties.Resources.Disconnect;
            supportBox.SetToolTip(this, Properties.Resources.DisconnectFromTheDevice);
         }
         else
         {
            Text = Properties.Resources.Action_Connect;
            Image = Properties.Resources.Connect;
            supportBox.SetToolTip(this, Properties.Resources.ConnectToTheDevice);
         }
      }

      /// <summary>
      /// Action when the button is clicked - connect or disconnect from the device
      /// </summary>
      /// <param name="sender">The sender object</param>
      /// <param name="e">The event argument</param>
      private void ConnectButton_Click(object sender, EventArgs e)
      {
         if (DeviceRootNode == null) { return; }

         ResultInfo internalError = ResultInfo.GetSuccessResult();
         // Connect is chosen only when the connection is the shared unconnected instance, so any
         // other connection object leads to the disconnect path, even one RefreshData labels
         // Connect.
         if (object.ReferenceEquals(DeviceRootNode.Connection, BRIROTO.DataModel.Connection_Unconnected.Instance))
         {
            internalError = DpiModalProcess.Connect((IDpiNode)DeviceRootNode, Win32Window, m_callWhenNodeChange, iUDCHost);
         }
         else
         {
            ResultInfo before1stNodeAccessed = ResultInfo.GetSuccessResult();
            if (m_OnDisconnectBefore != null)
            {
               // Handlers are called one at a time so the first failing result stops the rest and
               // cancels the disconnect; a plain multicast call would run every handler and keep
               // only the last result.
               foreach (ResultInfoHandler handle in m_OnDisconnectBefore.GetInvocationList())
               {
                  before1stNodeAccessed = handle(this, new EventArgs());
                  if (!before1stNodeAccessed.IsSuccess) { break; }
               }
            }

            if (before1stNodeAccessed.IsSuccess)
            {
               internalError = DpiModalProcess.Disconnect((IDpiNode)DeviceRootNode, true, true, Win32Window, m_callWhenNodeChange);
            }
         }

         // Runs for both paths; a handler that cancels the disconnect leaves internalError as
         // success, so the cancel is silent.
         TaskManager.ShowIfError(internalError, Win32Window);
      }

      /// <summary>
      /// Required by the Windows.Forms Designer
      /// </summary>
      /// <param name="disposing">Determines whether or not objects should be disposed of</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectButton));
         this.SuspendLayout();
         // 
         // ConnectButton
         // 
         resources.ApplyResources(this, "$this");
         this.Image = Properties.Resources.Connect;
         this.Click += new System.EventHandler(this.ConnectButton_Click);
         this.ResumeLayout(false);

      }
   }
}
