using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using log4net;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// To Implement a module configuration page, please inherit this class and
    /// override following functions as necessary
    /// 
    ///     InitializeConfigData
    ///     InitializePageID
    ///     InitializedPageName 
    /// 
    /// </summary>    
    [DefaultEvent("Load")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [DesignerCategory("UserControl")]
    [Designer("System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.ComponentModel.Design.IRootDesigner))]
    [Designer("System.Windows.Forms.Design.ControlDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public abstract class ConfigPageBase : UserControl, IConfigPage, IModuleEvent
    {
        #region Data member

        // designer components
        private System.ComponentModel.IContainer components;

        // page manager reference, the manager is the host of this page
        //
        protected IModuleConfigPageMgr mgr_;

        // configuration data that corresponds to this page
        protected byte[] configData_;

        // page's id        
        protected Guid pageID_;

        // page's status
        protected bool isDirty_;

        // current page name     
        protected string pageName_;

        // page event
        public event EventHandler<PageConfigChangedEventArgs> IsDirtyChanged;

        // is suspending the IsDirty changed event
        protected bool suspendIsDirtyChangedEvent = false;

        // current help topic
        protected string helpTopic_;
        #endregion

        #region Implementation
        /// <summary>
        /// Derived Class implementation
        /// </summary>
        /// <returns></returns>
        protected abstract void InitializeConfigData(IConfigDataAccessor dataAccessor);

        /// <summary>
        /// Initialize page ID
        /// </summary>
        /// <returns></returns>
        protected abstract Guid InitializePageID();

        /// <summary>
        /// Initialize page name
        /// </summary>
        /// <returns></returns>
        protected abstract string InitializedPageName();

        /// <summary>
        /// Put user clean-up code in this method i.e. remove subscription handler
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The event list is cleared only when a manager was attached. Pages built by the
            // no-argument constructor keep their subscribers.
            if (disposing && ModulePageMgr != null)
            {
                // remove subscription event handler
                IsDirtyChanged = null;
            }

            if (disposing && components != null)
            {
                // Disposes designer-created components only on an explicit Dispose, never from the
                // finalizer path.
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        // To avoid error while opening the designer
        // DON'T REMOVE THE FOLLOWING FUNCTION 
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ConfigPageBase";
            this.MouseEnter += new EventHandler(ConfigPageBase_MouseEnter);                    
            this.ResumeLayout(false);
        }

        #region ctor

        /// <summary>
        /// No-args constructor, to avoid error while opening designer
        /// </summary>
        public ConfigPageBase()
        {
            // Designer setup runs first so the child controls exist before the overridable
            // initializers below run. Those abstract overrides run before any derived constructor
            // body, so derived fields are still at their defaults when they are called.
            InitializeComponent();

            // set to null.
            //
            ModulePageMgr = null;

            // initlize page id
            //
            pageID_ = InitializePageID();

            // initialize page name
            //
            pageName_ = InitializedPageName();

            // this will be used while calling OnIsDirtyChanged
            //
            suspendIsDirtyChangedEvent = false;

            // The return value is unused; the call only fills helpTopic_. Here mgr_ was just set
            // to null, so helpTopic_ stays null for pages built with this constructor.
            InitializedHelpTopic();
        }

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="mgr"></param>
        public ConfigPageBase(IModuleConfigPageMgr mgr)
        {
            // Same order as the no-argument constructor, but this one also loads configuration
            // data before the ID and name are read.
            InitializeComponent();

            // set page manager.
            //
            ModulePageMgr = mgr;

            // Verify the data manager 
            //
            if (null == ModulePageMgr || null == ModulePageMgr.DataAccessor)
            {
                // log it 
                //
                string errDesp = "null reference for pageMgr or data aceessor.";

                // Logged before throwing, because the exception leaves the page half built and
                // unusable.
                logger_.Error(errDesp);

                // throw the exception
                //
                throw (new Exception(errDesp));
            }

            // This runs before InitializePageID and InitializedPageName, so an override of those
            // may read the loaded data. The no-argument constructor never calls it, so configData_
            // stays null there.
            InitializeConfigData(mgr.DataAccessor);

            // initlize page id
            //
            pageID_ = InitializePageID();

            // initialize page name
            //
            pageName_ = InitializedPageName();

            // this will be used while calling OnIsDirtyChanged
            //
            suspendIsDirtyChangedEvent = false;

            // Copies the manager's help file name into helpTopic_, because the manager is known to
            // be non-null at this point.
            InitializedHelpTopic();
        }
        #endregion

        #region Help Topic
        /// <summary>
        /// Initialize help topic by pageManager's help file
        /// </summary>
        /// <returns></returns>
        protected virtual string InitializedHelpTopic()
        {
            // With no manager, any value already in helpTopic_ is returned unchanged.
            if (null != mgr_)
            {
                helpTopic_ = mgr_.HelpFileName;
            }
            return helpTopic_;
        }
        #endregion

        #region Helper function            

        protected void OnIsDirtyChanged(int byteOffset, object dataValue, string name)
        {
            // While suspended, no handler is called and isDirty_ is left as it was. Bulk loads can
            // set controls this way without marking the page modified.
            if (suspendIsDirtyChangedEvent)
            {
                return; //No action
            }

            // cannot use eventHandler += new eventHandler;
            // to support cross thread safe call, you should use the following statement
            EventHandler<PageConfigChangedEventArgs> tempEvt
                = Interlocked.Exchange(ref IsDirtyChanged, IsDirtyChanged);

            // The Interlocked.Exchange writes the same value back and reads the field once into a
            // local. A handler removed on another thread between the null check and the call then
            // cannot cause a null invocation.
            if (tempEvt != null)
            {
                // dataValue must not be null, because GetType() is called on it. A null value
                // throws before isDirty_ is set. Handlers run before the dirty bit is set, so
                // during the call they still see the previous IsDirty.
                tempEvt(this, new PageConfigChangedEventArgs(
                    dataValue.GetType(), byteOffset, dataValue, name)
                    );
            }

            // update the dirty bit 
            //
            isDirty_ = true;
        }

        protected void OnIsDirtyChanged(int byteOffset, object dataValue)
        {
            // Same rules as the named overload: suspension skips both the event and the dirty bit.
            if (suspendIsDirtyChangedEvent)
            {
                return; //No action
            }

            // cannot use eventHandler += new eventHandler;
            // to support cross thread safe call, you should use the following statement
            EventHandler<PageConfigChangedEventArgs> tempEvt
                = Interlocked.Exchange(ref IsDirtyChanged, IsDirtyChanged);

            if (tempEvt != null)
            {
                // With no name given, this fixed string is passed as the name. Handlers can
                // compare against it to tell an unnamed change from a named one.
                tempEvt(this, new PageConfigChangedEventArgs(
                    dataValue.GetType(), 
                    byteOffset, dataValue, 
                    "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED")
                    );
            }

            // update the dirty bit 
            //
            isDirty_ = true;
        }

        // for bit case, the pass in data type is uint, it should be T, 
        // otherwise, it will trigger an invalid unbox operation.
        protected void OnIsDirtyChanged<T>(int byteOffset, T mask, T dataValue, string name) where T : struct
        {
            // Suspension check as in the non-generic overloads.
            if (suspendIsDirtyChangedEvent)
            {
                return; //No action
            }

            // cannot use eventHandler += new eventHandler;
            // to support cross thread safe call, you should use the following statement
            EventHandler<PageConfigChangedEventArgs> tempEvt
                = Interlocked.Exchange(ref IsDirtyChanged, IsDirtyChanged);

            if (tempEvt != null)
            {
                // The generic args keep mask and value typed as T. A caller must pass the same T
                // that the handler unboxes to; for example, a bit field declared uint needs T =
                // uint.
                tempEvt(this, new PageConfigChangedEventArgs<T>(
                    byteOffset, mask, dataValue, name)
                    );
            }

            // update the dirty bit 
            //
            isDirty_ = true;
        }

        protected void OnIsDirtyChanged<T>(int byteOffset, T mask, T dataValue) where T : struct
        {
            if (suspendIsDirtyChangedEvent)
            {
                return; //No action
            }

            // cannot use eventHandler += new eventHandler;
            // to support cross thread safe call, you should use the following statement
            EventHandler<PageConfigChangedEventArgs> tempEvt
                = Interlocked.Exchange(ref IsDirtyChanged, IsDirtyChanged);

            if (tempEvt != null)
            {
                // Fixed name string as in the non-generic unnamed overload.
                tempEvt(this, new PageConfigChangedEventArgs<T>(
                    byteOffset, mask, dataValue, "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED"))
                    ;
            }

            // update the dirty bit 
            //
            isDirty_ = true;
        }
#endregion

        #region IModuleConfigPage handler
        /// <summary>
        /// Config data refreshed handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ModulePageMgr_ConfigDataRefreshed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Executed when controller properties data changed i.e. configured from property grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ModulePageMgr_ControllerStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Executed when CIP object data has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ModulePageMgr_CIPObjectRefreshed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Executed when target module online state has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ModulePageMgr_OnlineStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Executed before start building controller configuration.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ModulePageMgr_StartBuild(object sender, EventArgs e)
        {
        }

#endregion

        #region IModuleConfigPage Members

        /// <summary>
        /// Get or set page manager
        /// </summary>
        public IModuleConfigPageMgr ModulePageMgr
        {
            get { return mgr_; }
            // Only the constructors assign the manager; it is never replaced after construction.
            private set { mgr_ = value; }
        }
        /// <summary>
        /// Get the configuration offset of this current page in the configuration buffer
        /// </summary>
        public ushort ConfigDataOffset { get; protected set; }

        /// <summary>
        /// Get the configuration data {a byte array} that is specified by ConfigDataOffset and ConfigDataSize.
        /// </summary>
        public byte[] ConfigData
        {
            get { return configData_; }
        }

        /// <summary>
        /// Get page id {a unique GUID}
        /// </summary>
        public Guid PageID
        {
            get { return pageID_; }
        }

        /// <summary>
        /// Get page name on property page explorer
        /// </summary>
        public string PageName
        {
            get { return pageName_; }
        }

        /// <summary>
        /// Returns help topic
        /// </summary>
        /// <returns></returns>
        public string GetHelpTopic()
        {
            return helpTopic_;
        }

        /// <summary>
        /// Get or set page status, whether is dirty?
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty_; }
            // Derived pages may clear the flag after saving. OnIsDirtyChanged only ever sets it to
            // true.
            protected set { isDirty_ = value; }
        }

        public bool CanClose()
        {
            // Always true, so the page never blocks its host from closing.
            return true;
        }
        #endregion

        #region IModuleEvent
        /// <summary>
        /// Indicates a project file has been opened.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnProjectOpen(EventArgs e)
        {
        }        

	    /// <summary>
        /// Indicates a project file has been closed.
	    /// </summary>
	    /// <param name="e"></param>
        public virtual void OnProjectClosed(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates a project file has been imported.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnProjectImproted(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates the current project has been exported.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnProjectExported(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates download initiated.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnBeforeDownload(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates download completed.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnAfterDownload(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates upload initiated.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnBeforeUpload(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates upload completed.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnAfterUpload(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates build started.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnStartBuild(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates Online state is changed.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnIsOnlineChanged(OnlineStateChangeEventArgs e)
        {
            // A null argument is ignored, and the control state is left unchanged.
            if (null == e) { return; }

            // Input is locked when the device is online or a run mode download is in progress.
            // Being offline alone does not unlock it while RMD is active.
            UpdateCtrlEnableState(e.IsOnline || SELDALOR.RunModeDownload.RmdFacade.GetRmdStatusQuerier().IsInRmd());
        }

        /// <summary>
        /// Indicates RMD (run mode download) is on/off.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnRmdModeChanged(TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.RmdModeChangedEventArgs e)
        {
            // The event args are not read. Both the online and RMD states are queried again, so
            // the result matches OnIsOnlineChanged for the same state.
            UpdateCtrlEnableState(SELDALOR.RunModeDownload.RmdFacade.GetRmdStatusQuerier().IsOnline()
                || SELDALOR.RunModeDownload.RmdFacade.GetRmdStatusQuerier().IsInRmd());
        }

        /// <summary>
        /// to change the module property page enable state
        /// </summary>
        /// <param name="isOnline">true: connected mode; false:offline mode</param>
        protected virtual void UpdateCtrlEnableState(bool isOnline)
        {
            //default. for most modules
            ChangeCtrlEnableState(this, !isOnline);
        }

        /// <summary>
        /// Walks the control tree depth first, so nested containers are handled before their
        /// parent's flag is set. Under Windows Forms, a disabled container still shows its children
        /// as disabled, whatever their own Enabled value.
        /// </summary>
        protected void ChangeCtrlEnableState(Control parent, bool enable)
        {
            foreach (Control control in parent.Controls)
            {
                if (control.Controls.Count > 0)
                {
                    ChangeCtrlEnableState(control, enable);
                }

                // Labels, scroll bars and table layout panels stay enabled so text remains
                // readable and panels can still scroll while input is locked. Their children are
                // still set to the requested state.
                if (control is Label 
                    || control is ScrollBar
                    || control is TableLayoutPanel)
                {
                    control.Enabled = true;
                }
                else
                {
                    // All other controls take the requested state, including containers such as
                    // panels and group boxes.
                    control.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Indicates Controller State (No Fault/Alarm or Fault) is changed. (Reserved for future)
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnControllerStateChanged(ControllerStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Indicates Configuration Data is refreshed. (Reserved for future)
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnConfigDataRefreshed(EventArgs e)
        {
        }

        /// <summary>
        /// Indicates CIP object data has changed. (Reserved for future)
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnCIPObjectDataChanged(EventArgs e)
        {
        }

        private void ConfigPageBase_MouseEnter(object sender, EventArgs e)
        {
            // Hovering over the page makes its help topic the current help keyword. This is null
            // when the page has no manager.
            TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext.CCWHelpContextProvider.Instance.SetKeyword(helpTopic_);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first so the Load event fires before the controls are locked or
            // unlocked.
            base.OnLoad(e);

            // Without mgr_ the page is treated as offline. It applies the same online-or-RMD rule once when the
            // page first loads, because no state change event may arrive before the page is shown.
            UpdateCtrlEnableState((null != mgr_ && mgr_.IsOnline) || SELDALOR.RunModeDownload.RmdFacade.GetRmdStatusQuerier().IsInRmd());
        }

        #endregion        
        // logger
        static private ILog logger_ = LogManager.GetLogger(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
