using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using System.Windows.Data;
using System.Windows.Controls;

using SELDALOR.DataAccessor;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using InfoModelBase = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// class WPFControlContainer
    /// </summary>
    internal class WPFControlContainer : ConfigPageBase
    {
        /// <summary>
        /// Win32 message
        /// </summary>
        protected const int WM_WINDOWPOSCHANGING = 0x0046; 

        /// <summary>
        /// Solid color brush
        /// </summary>
        private readonly SolidColorBrush colorBrush;

        /// <summary>
        /// Gets or sets the container scale factor.
        /// </summary>
        /// <value>The container scale factor.</value>
        public SizeF ContainerScaleFactor { get; set; }

        /// <summary>
        /// Binding Listener
        /// </summary>
        private WpfBindingListener _bindingListener;

        /// <summary>
        /// Designer components.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Host of the WPF content.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost elementHostWPFInfo;

        /// <summary>
        /// Occurs when [on visibility changed].
        /// </summary>
        public event EventHandler<VisibilityChangedEventArgs> OnVisibilityChanged;

        /// <summary>
        /// Occurs when [online status changed].
        /// </summary>
        public event EventHandler<OnlineStateChangeEventArgs> OnlineStatusChanged;

        /// <summary>
        /// Rmd behaviour changed
        /// </summary>
        public event EventHandler<InfoModelBase.RmdModeChangedEventArgs> RmdModeChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="WPFControlContainer"/> class.
        /// </summary>
        /// <param name="mgr">The MGR.</param>
        /// <param name="pageID">The page ID.</param>
        /// <param name="pageName">Name of the page.</param>
        public WPFControlContainer(IModuleConfigPageMgr mgr, Guid pageID, string pageName)
            : base(mgr)
        {
            // The designer setup runs first so the element host exists before any other member
            // touches it.
            this.InitializeComponent();

            this.pageID_ = pageID;
            this.pageName_ = pageName;

            // The WPF brush copies the Windows Forms system control color channel by channel, so
            // the hosted page background matches the surrounding container.
            colorBrush =
                new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                                            System.Drawing.SystemColors.Control.A, System.Drawing.SystemColors.Control.R,
                                            System.Drawing.SystemColors.Control.G, System.Drawing.SystemColors.Control.B));

            // The listener is owned by this container and released in Dispose.
            _bindingListener = new WpfBindingListener();
        }

        /// <summary>
        /// Adds the user control.
        /// </summary>
        /// <param name="element">The element.</param>
        public void AddUserControl(UIElement element)
        {
            // Replaces whatever element was hosted before; only one WPF child is shown at a time.
            this.elementHostWPFInfo.Child = element;
        }
        
        /// <summary>
        /// Clears the control.
        /// </summary>
        public void ClearControl()
        {
            // Detaches the hosted element without disposing it; the caller keeps ownership.
            this.elementHostWPFInfo.Child = null;
        }

        /// <summary>
        /// Window message processing
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            //Process WM Window Changing event
            if (m.Msg == WM_WINDOWPOSCHANGING && this.elementHostWPFInfo.Child != null) 
            {
                // Only a WPF UserControl has a Background to set; any other child type yields null
                // and is left unchanged.
                System.Windows.Controls.UserControl userControl = this.elementHostWPFInfo.Child as System.Windows.Controls.UserControl;
                // The background is reapplied on every position change, so a child added later
                // still picks up the system color.
                this.SetControlBackColor(userControl);
            }
            // The message is always passed on, so normal window positioning still takes place.
            base.WndProc(ref m); 
        }

        /// <summary>
        /// Set the user control background color
        /// </summary>
        /// <param name="userControl"></param>
        private void SetControlBackColor(System.Windows.Controls.UserControl userControl) 
        {
            // Null covers both an empty host and a child that is not a UserControl.
            if (userControl != null)
            {
                userControl.Background = this.colorBrush;
            }
        }

        /// <summary>
        /// Called when [size changed].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Once the handle exists, the base size handling is queued with BeginInvoke so it runs
            // after the current message completes. In the designer or before the handle exists,
            // BeginInvoke cannot be used, so the base runs at once.
            if (!this.DesignMode && this.IsHandleCreated)
            {
                //Force update the container UI
                this.BeginInvoke(() => UpdateSize(e));
            }
            else
            {
                UpdateSize(e);
            }
        }

        /// <summary>
        /// Process hotkey command
        /// </summary>
        /// <param name="m"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message m, System.Windows.Forms.Keys keyData)
        {
            // If Alt key is used by itself, remove the Alt ket, and process only
            // the remaining key.
            if ((keyData & Keys.Alt) == Keys.Alt)
            {
                // XOR removes only the Alt bit, because the check above proved it is set. Other
                // modifiers such as Ctrl stay in baseKey, which pushes it out of the D0..Z range.
                Keys baseKey = (keyData ^ Keys.Alt);

                // Only use this if it is a character, digit, or number
                if ((int)baseKey >= (int)Keys.D0 &&
                (int)baseKey <= (int)Keys.Z)
                {
                    // The full keyData is formatted, giving text such as "S, Alt". The part before
                    // the first comma is the key name that WPF access keys are registered under.
                    string strBaseKey = keyData.ToString(); 
                    string[] strArray = strBaseKey.Split(new char[] { ',' });
                    string str = strArray[0];

                    // The access key is handled here only if the hosted WPF content registered it;
                    // otherwise Windows Forms gets the normal command key processing.
                    if (AccessKeyManager.IsKeyRegistered(this.elementHostWPFInfo.Child,str))
                    {
                        AccessKeyManager.ProcessKey(this.elementHostWPFInfo.Child,
                        str, false);
                        // Returning true marks the key as consumed so Windows Forms does not
                        // process it again.
                        return true;
                    }
                }
            }

            // Keys without Alt, outside D0..Z, or not registered as WPF access keys fall through
            // to the default handling.
            return base.ProcessCmdKey(ref m, keyData);
        }

        /// <summary>
        /// Updates the size.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void UpdateSize(EventArgs e)
        {
            // This calls the base directly; calling this.OnSizeChanged would queue again and loop.
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Forces the hosted element and the container to redraw.
        /// </summary>
        public override void Refresh()
        {
            // The hosted element is redrawn first, then the container itself.
            this.elementHostWPFInfo.Refresh();
            base.Refresh();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ScrollableControl.Scroll"></see> event.
        /// </summary>
        /// <param name="se">A <see cref="T:System.Windows.Forms.ScrollEventArgs"></see> that contains the event data.</param>
        protected override void OnScroll(ScrollEventArgs se)
        {
            // Keeps the host's scroll offset in step with the container's scroll position so the
            // WPF content scrolls with it.
            elementHostWPFInfo.AutoScrollOffset = AutoScrollPosition;
            base.OnScroll(se);
        }

        /// <summary>
        /// Called when [visibility changed].
        /// </summary>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public void VisibilityChanged(bool isVisible)
        {
            // The args are built even when nobody subscribes.
            VisibilityChangedEventArgs newEvent = new VisibilityChangedEventArgs(isVisible);
            if (this.OnVisibilityChanged != null)
            {
                this.OnVisibilityChanged(this, newEvent);
            }
        }

        /// <summary>
        /// Handles the document saving.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleDocumentSaving(object sender, EventArgs e)
        {
            // Keyboard.FocusedElement is the WPF focus, which may lie outside this host, so
            // ContainsFocus limits the focus move to elements inside this container.
            UIElement element = Keyboard.FocusedElement as UIElement;
            if (element != null && this.elementHostWPFInfo.ContainsFocus)
            {
                // Moving focus away and back out of the focused element makes it give up focus,
                // which can commit a pending edit before the save. A focus change alone is all
                // this code shows.
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                element.Focus();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="isDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool isDisposing)
        {
            // The guard stops a second Dispose from disposing the components and the listener
            // again.
            if (!this.IsDisposed)
            {
                if (isDisposing)
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }

                    if (_bindingListener != null)
                    {
                        _bindingListener.Dispose();
                        // The field is cleared so later calls see the listener as already
                        // released.
                        _bindingListener = null;
                    }
                }
            }

            // The base is always called, even when already disposed, so its own cleanup logic
            // runs.
            base.Dispose(isDisposing);
        }


        /// <summary>
        /// Set the configData_ value.
        /// </summary>
        /// <param name="dataAccessor">The data accessor holding the stored configuration.</param>
        protected override void InitializeConfigData(IConfigDataAccessor dataAccessor)
        {
            byte[] config = null;
            if (dataAccessor != null)
            {
                // The stored value is read by this fixed key and cast to a byte array; a value of
                // another type throws InvalidCastException.
                config = (byte[])dataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            }

            if (config != null)
            {
                // A copy is kept so edits on the page never change the accessor's array.
                this.configData_ = (byte[])config.Clone();
            }
            else
            {
                // With no accessor or no stored value, the manager's defaults are used. They are
                // cloned so the shared default array is never changed. A null DefaultConfigData
                // would throw here.
                this.configData_ = (byte[])this.mgr_.DefaultConfigData.Clone();
            }
        }

        /// <summary>
        /// Initializes the page ID.
        /// </summary>
        /// <returns></returns>
        protected override Guid InitializePageID()
        {
            // The real page ID is set in the constructor from its argument; this override only
            // supplies an empty placeholder.
            return Guid.Empty;
        }

        /// <summary>
        /// Initializeds the name of the page.
        /// </summary>
        /// <returns></returns>
        protected override string InitializedPageName()
        {
            // The real page name is set in the constructor from its argument; this override only
            // supplies an empty placeholder.
            return string.Empty;
        }

        /// <summary>
        /// Handles the Scroll event of the WPFControlContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.ScrollEventArgs"/> instance containing the event data.</param>
        private void WPFControlContainer_Scroll(object sender, ScrollEventArgs e)
        {
            // Redraws the hosted content after a scroll, in addition to the offset sync in
            // OnScroll.
            this.elementHostWPFInfo.Refresh();
        }

        /// <summary>
        /// Raises the online status changed event.
        /// </summary>
        /// <param name="e"></param>
        public override void OnIsOnlineChanged(OnlineStateChangeEventArgs e)
        {
            // The arguments are forwarded unchanged to the subscribers, with this container as the
            // sender.
            if (this.OnlineStatusChanged != null)
            {
                this.OnlineStatusChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the RMD mode changed event.
        /// </summary>
        /// <param name="e"></param>
        public override void OnRmdModeChanged(InfoModelBase.RmdModeChangedEventArgs e)
        {
            // The arguments are forwarded unchanged to the subscribers, with this container as the
            // sender.
            if (this.RmdModeChanged != null)
            {
                this.RmdModeChanged(this, e);
            }
        }


        /// <summary>
        /// Updates the control enable state.
        /// </summary>
        /// <param name="isOnline">if set to <c>true</c> [is online].</param>
        protected override void UpdateCtrlEnableState(bool isOnline)
        {
        }

        /// <summary>Creates and configures the controls on the control </summary>
        private void InitializeComponent()
        {
            this.elementHostWPFInfo = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHostWPFInfo
            // 
            this.elementHostWPFInfo.Dock = DockStyle.Fill;
            this.elementHostWPFInfo.Location = new System.Drawing.Point(0, 0);
            this.elementHostWPFInfo.Name = "elementHostWPFInfo";
            this.elementHostWPFInfo.Size = new System.Drawing.Size(0, 0);
            this.elementHostWPFInfo.TabIndex = 0;
            this.elementHostWPFInfo.Text = "elementHost1";
            this.elementHostWPFInfo.Child = null;
            // 
            // WPFControlContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ContainerScaleFactor = this.AutoScaleFactor;
            this.Controls.Add(this.elementHostWPFInfo);
            this.Name = "WPFControlContainer";
            this.Size = new System.Drawing.Size(0, 0);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.WPFControlContainer_Scroll);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// VisibilityChangedEventArgs
    /// </summary>
public class VisibilityChangedEventArgs : EventArgs
{
    /// <summary>  Determines whether the specified object is visible. </summary>
    private bool isVisible;

    /// <summary>
    /// Initializes a new instance of the <see cref="VisibilityChangedEventArgs"/> class.
    /// </summary>
    /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
    public VisibilityChangedEventArgs(bool isVisible)
    {
        // The value can still be changed later through the IsVisible setter.
        this.isVisible = isVisible;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="VisibilityChangedEventArgs"/> is visible.
    /// </summary>
    /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
    public bool IsVisible
    {
        get { return this.isVisible; }
        set { this.isVisible = value; }
    }
}
}
