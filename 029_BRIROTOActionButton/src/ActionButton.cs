/*
 * Implements toolbar buttons that open a device "action" view when clicked, in one of three modes:
 * as a view created and tracked by a UDC host, as a modal Form that wraps a new instance of a
 * UserControl type, or by calling a stored delegate. The base ActionButton holds the shared state:
 * the mode, the host and its view id, the current ModulePort, and the last dialog and control it
 * built. Setting DeviceName or CurrentModulePort pushes the change into the open dialog and into
 * the host view. Assigning UDCHost can switch the mode to a host view. Each subclass constructor
 * sets its localized text, image and tooltip, plus the en-US SortText. Several subclasses register
 * a launch function and then lock the mode. CorrelationActionButton also listens for host
 * read-only changes, and the DeviceLogix button drives an external editor through a handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using log4net;

using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.ActionButton
{
    /// <summary>
    /// Summary description for ActionButton.
    /// </summary>
    public class ActionButton : ToolStripButton, IModuleControl
    {
        private static ILog m_logger = LogManager.GetLogger(typeof(ActionButton));

        #region Members

        /// <summary>
        /// Launch switches on this value. HOSTVIEW asks m_udcHost to create the view and keeps the
        /// returned id. MODALDIALOG builds a Form around an instance of m_typeofUserControl.
        /// FUNCTION invokes m_callFunction.
        /// </summary>
        protected enum ViewDisplayType { HOSTVIEW, MODALDIALOG, FUNCTION };

        /// <summary>
        /// The host-view helpers below call this host whenever HostActionViewID is nonzero.
        /// </summary>
        private IUDCHost m_udcHost;
        public IUDCHost UDCHost
        {
            get { return m_udcHost; }
            // Switches to HOSTVIEW only when the new host is non-null, reports
            // HostManagesActionView, and the button is not already function-based. A null host, or
            // a host that does not manage views, leaves the current mode as it is. A button that
            // has switched to HOSTVIEW therefore stays there if the host is later cleared.
            set
            {
                m_udcHost = value;
                if ((m_udcHost != null) && m_udcHost.HostManagesActionView && (m_viewType != ViewDisplayType.FUNCTION))
                    m_viewType = ViewDisplayType.HOSTVIEW;
            }
        }

        /// <summary>
        /// Owner window passed to ShowDialog when the modal dialog is shown.
        /// </summary>
        private IWin32Window m_Win32Window;

        /// <summary>
        /// Starts as a modal dialog. Only the UDCHost setter and SetLaunchFunction change it.
        /// </summary>
        protected ViewDisplayType m_viewType = ViewDisplayType.MODALDIALOG;

        /// <summary>
        /// A zero id makes the TrySetHostView helpers return early. Each create, update or close
        /// call on the host replaces this field with the id the host returns, so the host's answer
        /// decides whether later updates still reach a view.
        /// </summary>
        private int m_nHostActionViewID;
        public int HostActionViewID
        {
            get { return m_nHostActionViewID; }
            set { m_nHostActionViewID = value; }
        }

        private int m_nViewGroupID;
        /// <summary>
        /// Subclasses fill this with the title looked up under the en-US culture, so it does not
        /// change with the UI language the way Text does.
        /// </summary>
        public String SortText { get; set; }
        /// <summary>
        /// Passed to the host with every CreateActionView call, next to the view id.
        /// </summary>
        public int ViewGroupID
        {
            get { return m_nViewGroupID; }
            set { m_nViewGroupID = value; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Wires Click to Launch and sets the image-above-text layout. The port stays null until it
        /// is assigned.
        /// </summary>
        public ActionButton()
        {
            this.Click += new EventHandler(this.ActionButton_Click);

            this.TextImageRelation = TextImageRelation.ImageAboveText;
            this.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
        }
        #endregion Construction

        #region IModuleControl members
        public virtual IWin32Window Win32Window {
            get { return m_Win32Window; }
            set { try { m_Win32Window = value; } catch { } }
        }

        private string m_strDeviceName = string.Empty;
        public string DeviceName
        {
            get
            {
                return m_strDeviceName;
            }
            // Storing the name refreshes the open dialog's title and the host view's device name.
            // The default is the empty string, so the " - name" suffix appears only once a
            // non-empty name is set.
            set
            {
                m_strDeviceName = value;

                TrySetUserControlWithDeviceName();
                TrySetHostViewWithDeviceName();
            }
        }

        private bool m_bSupported;
        /// <summary>
        /// Decides what a port change does: when true, the port is pushed into the open control and
        /// host view; when false, both are closed.
        /// </summary>
        public bool Supported
        {
            get { return m_bSupported; }
            protected set { m_bSupported = value; }
        }

        /// <summary>
        /// LaunchHostView combines this with the host's persistent on-screen-manager support bit.
        /// PropertiesActionButton overrides it to return true.
        /// </summary>
        public virtual bool WindowHasApplyButton
        { get { return false; } }

        private bool m_bUniversal;
        /// <summary>
        /// A descriptive flag that each subclass constructor assigns. The launch logic in this file
        /// does not consult it.
        /// </summary>
        public bool Universal
        {
            get { return m_bUniversal; }
            protected set { m_bUniversal = value; }
        }

        private bool m_bOfflineAndOnline;
        public bool OfflineAndOnline
        {
            get { return m_bOfflineAndOnline; }
            protected set { m_bOfflineAndOnline = value; }
        }

        private bool m_bDisplayTypeLock;
        /// <summary>
        /// When true, SetLaunchFunction still stores the delegate but leaves m_viewType alone. The
        /// function-based subclasses set this only after their own SetLaunchFunction call, so that
        /// first call switches to FUNCTION and any later call cannot change the mode.
        /// </summary>
        public bool DisplayTypeLock
        {
            get { return m_bDisplayTypeLock; }
            set { m_bDisplayTypeLock = value; }
        }
        /// <summary>
        /// Passes information about which port is currently active
        /// to objects contained in the Module's window.
        /// Implemented by subclasses to control what properties and
        /// messages the contained User Controls present to the user.
        /// </summary>
        public virtual ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            // Stores the port first, then updates the open user control and the host view. Any
            // exception thrown while doing so is caught here, so callers never see it, and the new
            // port stays stored.
            set
            {
                try
                {
                    m_currentModulePort = value;

                    TrySetUserControlWithCurrentModule();
                    TrySetHostViewWithCurrentModule();
                }
                catch { }
            }
        }
        #endregion IModuleControl members

        private void InitializeComponent()
        {

        }

        #region Members
        #region public
        #region Construction
        /// <summary>
        /// Same setup as the default constructor, then assigns the port through the virtual setter,
        /// so an override such as CorrelationActionButton's runs. At this point m_udcHost and
        /// m_actionUserControl are both null and HostActionViewID is 0, so no dialog or host view
        /// is touched.
        /// </summary>
        public ActionButton(ModulePort setCurrentModulePort)
        {
            this.Click += new EventHandler(this.ActionButton_Click);

            this.TextImageRelation = TextImageRelation.ImageAboveText;
            this.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            this.CurrentModulePort = setCurrentModulePort;

        }
        #endregion Construction
        private ModulePort m_currentModulePort;

        /// <summary>
        /// Always returns true. For example, DownloadActionButton calls this with StartDownload
        /// while unlocked, which sets FUNCTION. It then sets the lock, so a later call only
        /// replaces the delegate.
        /// </summary>
        public virtual bool SetLaunchFunction(Function function)
        {
            if (!DisplayTypeLock)
                m_viewType = ViewDisplayType.FUNCTION;
            m_callFunction = function;
            return true;
        }

        #endregion public


        #region protected
        /// <summary>
        /// Must be a UserControl type with a public parameterless constructor, because
        /// CreateFormWithControl builds it with Activator.CreateInstance and casts the result. When
        /// it is null, a modal launch shows nothing. The same type is passed to the host for host
        /// views.
        /// </summary>
        protected Type m_typeofUserControl;
        #endregion protected

        #region private
        //  Event handlers
        private void ActionButton_Click(object sender, EventArgs e)
        {
            Launch();
        }

        /// <summary>
        /// In modal mode each click builds a new Form, and ShowDialog blocks until the user closes
        /// it. m_actionForm keeps pointing at that form afterwards. The default branch is never
        /// reached with the three defined values.
        /// </summary>
        private void Launch()
        {
            switch (m_viewType)
            {
                case ViewDisplayType.HOSTVIEW:
                    LaunchHostView();
                    break;
                case ViewDisplayType.MODALDIALOG:
                    m_actionForm = CreateFormWithControl();
                    if (m_actionForm != null)
                        m_actionForm.ShowDialog(Win32Window);
                    break;
                case ViewDisplayType.FUNCTION:
                    m_callFunction.Invoke();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Passes the current id, which is 0 before the first launch, so the host can decide
        /// whether to reuse or create a view. With no host, nothing happens and the id is
        /// unchanged. For an IUDCHost2 the final flag is true only when the host's SupportBits
        /// include OnScreenManagerHostIsPersistant and WindowHasApplyButton is true. For example,
        /// PropertiesActionButton gets true on such a host, while every other button gets false.
        /// </summary>
        private void LaunchHostView()
        {
            if (m_udcHost != null)
            {
                HostActionViewID = (m_udcHost is IUDCHost2) ?
                    (m_udcHost as IUDCHost2).CreateActionView(HostActionViewID, ViewGroupID, m_typeofUserControl, CurrentModulePort, DeviceName,
                                EnumHelper.IsBitSetUInt64(m_udcHost.SupportBits, UDCHostSupportBits.OnScreenManagerHostIsPersistant) && WindowHasApplyButton) :
                    m_udcHost.CreateActionView(HostActionViewID, ViewGroupID, m_typeofUserControl, CurrentModulePort, DeviceName);
            }
        }

        /// <summary>
        /// Runs before Launch assigns the new form to m_actionForm. If Supported is false, the port
        /// call below only closes whatever earlier form m_actionForm still refers to, and the new
        /// control gets no port. The title is the button text plus the device name, for example
        /// "Parameters" and "Drive1" give "Parameters - Drive1".
        /// </summary>
        private Form CreateFormWithControl()
        {
            if (m_typeofUserControl == null)
                return null;
            m_actionUserControl = (UserControl)(Activator.CreateInstance(m_typeofUserControl));
            TrySetUserControlWithCurrentModule();
            m_actionUserControl.Dock = DockStyle.Fill;
            Form form = new Form();
            form.AutoSize = true;
            form.Controls.Add(m_actionUserControl);
            form.Text = this.Text;
            if (DeviceName.Length > 0)
                form.Text += " - " + DeviceName;

            return form;
        }

        /// <summary>
        /// With Supported true, the port reaches only controls that implement IBaseUserControl;
        /// other controls are left alone. With Supported false, the open form is closed and
        /// dropped, and an exception from Close is ignored. Nothing happens before any control has
        /// been created.
        /// </summary>
        private void TrySetUserControlWithCurrentModule()
        {
            if (m_actionUserControl != null)
            {
                if (Supported)
                {
                    if (m_actionUserControl is IBaseUserControl)
                        (m_actionUserControl as IBaseUserControl).CurrentModulePort = CurrentModulePort;
                }
                else
                    try
                    {
                        if (m_actionForm != null)
                        {
                            m_actionForm.Close();
                            m_actionForm = null;
                        }
                    }
                    catch (Exception) { /* Eat the exception. */}
            }
        }

        /// <summary>
        /// Rebuilds the title from the control's DisplayTitle rather than the button Text that
        /// CreateFormWithControl used. It runs only when both a form and an IBaseUserControl
        /// control exist.
        /// </summary>
        private void TrySetUserControlWithDeviceName()
        {
            if ((m_actionForm != null) && (m_actionUserControl != null) && m_actionUserControl is IBaseUserControl)
            {
                m_actionForm.Text = (m_actionUserControl as IBaseUserControl).DisplayTitle;
                if (DeviceName.Length > 0)
                    m_actionForm.Text += " - " + DeviceName;
            }
        }

        /// <summary>
        /// An id of 0 means there is no host view to touch. Otherwise the view is either updated
        /// with the new port or, when not Supported, closed, and the id returned by the host is
        /// stored.
        /// </summary>
        private void TrySetHostViewWithCurrentModule()
        {
            if (HostActionViewID == 0)
                return;

            if (Supported)
                HostActionViewID = m_udcHost.UpdateActionViewModulePort(HostActionViewID, CurrentModulePort);
            else
                HostActionViewID = m_udcHost.CloseActionView(HostActionViewID);
        }

        /// <summary>
        /// Runs only while a host view id is set. The id is replaced by the host's return value, as
        /// in the port update.
        /// </summary>
        private void TrySetHostViewWithDeviceName()
        {
            if (HostActionViewID == 0)
                return;

            HostActionViewID = m_udcHost.UpdateActionViewDeviceName(HostActionViewID, DeviceName);
        }

        /// <summary>
        /// Called by Launch in FUNCTION mode. It is set only through SetLaunchFunction.
        /// </summary>
        private Function m_callFunction;

        /// <summary>
        /// The control inside the most recent modal form. It stays referenced after the dialog
        /// closes, so port and name updates keep targeting it.
        /// </summary>
        private UserControl m_actionUserControl;

        /// <summary>
        /// The most recent modal form. It is set to null only when a port change finds the button
        /// unsupported.
        /// </summary>
        private Form m_actionForm;

        #endregion private

        #endregion Members
    }
    #region SubClasses
    #region CompareActionButton
    /// <summary>
    /// Clicking invokes the subclass's CompareDevice, because the constructor registers it as the
    /// launch function and then locks the mode. The resources from InitializeComponent are applied
    /// first, and the explicit Text, Image and tooltip assignments that follow override them.
    /// </summary>
    public abstract class CompareActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public CompareActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.Text = Properties.Resource.CompareTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("CompareTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.Compare;
            this.ToolTipText = Properties.Resource.CompareToolTipText;
            this.OfflineAndOnline = true;
            this.Universal = false;

            SetLaunchFunction(CompareDevice);
            DisplayTypeLock = true;
        }

        public abstract void CompareDevice();

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Designer generated code

    }
    #endregion CompareActionButton

    #region ADCActionButton
    /// <summary>
    /// Registers no launch function, so it launches as a modal dialog, or as a host view when the
    /// host manages views. Either way, a subclass or caller must set m_typeofUserControl.
    /// </summary>
    public class ADCActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public ADCActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.Text = Properties.Resource.ADCTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("ADCTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.ADC;
            this.ToolTipText = Properties.Resource.ADCToolTipText;
            this.OfflineAndOnline = true;
            this.Universal = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ADCActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Designer generated code

    }
    #endregion ADCActionButton

    /// <summary>
    /// Re-evaluates Enabled through UpdateEnabled after every port change and every read-only
    /// change reported by an IUDCHost2 host. The subscription is made only once, the first time a
    /// port is set while such a host is assigned.
    /// </summary>
    public abstract class CorrelationActionButton : ActionButton
    {
        private bool m_bSubscribedToReadOnlyStatus;

        /// <summary>
        /// Localized "not supported" text available to subclasses.
        /// </summary>
        protected String notSupportedText = Properties.Resource.NotSupported;
        /// <summary>
        /// Passes information about which port is currently active
        /// to objects contained in the Module's Window.
        /// Implemented by subclasses to control what properties and
        /// messages the contained User Controls present to the user.
        /// </summary>
        public override ModulePort CurrentModulePort
        {
            [DebuggerStepThrough]
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                // The base setter runs first, so UpdateEnabled sees the new port.
                base.CurrentModulePort = value;

                // If UDCHost is assigned after the last port change, no subscription happens until
                // the port is set again.
                if (!m_bSubscribedToReadOnlyStatus && (UDCHost is IUDCHost2))
                {
                    (UDCHost as IUDCHost2).OnHostReadOnlyStatusChanged += new EventHandler(UdcHost_OnHostReadOnlyStatusChanged);
                    m_bSubscribedToReadOnlyStatus = true;
                }

                UpdateEnabled();
            }
        }

        private void UdcHost_OnHostReadOnlyStatusChanged(object sender, EventArgs e)
        {
            // The host can raise this after the button is disposed, so disposed buttons skip the
            // update.
            if (!this.IsDisposed)
                UpdateEnabled();
        }

        public CorrelationActionButton() : base() { }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Calls the base Dispose, then detaches from the host. Removing a new delegate built from
        /// the same target and method removes the earlier subscription, because delegates compare
        /// by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && (UDCHost != null) && (UDCHost is IUDCHost2))
                (UDCHost as IUDCHost2).OnHostReadOnlyStatusChanged -= new EventHandler(UdcHost_OnHostReadOnlyStatusChanged);
        }

        /// <summary>
        /// Each subclass decides Enabled from the current port and the host state.
        /// </summary>
        protected abstract void UpdateEnabled();
    }

    #region DownloadActionButton
    /// <summary>
    /// Summary description for DownloadActionButton.
    /// </summary>
    public abstract class DownloadActionButton : CorrelationActionButton
    {
        private static ILog logger = LogManager.GetLogger(typeof(DownloadActionButton));

        /// <summary>
        /// Localized download title kept for subclasses.
        /// </summary>
        protected String downloadText = Properties.Resource.DownloadTitle;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The base constructor runs first. InitializeComponent then sets Name and Size, and the
        /// assignments below set the visible text and image. Universal is set true, while
        /// OfflineAndOnline keeps its default of false.
        /// </summary>
        public DownloadActionButton()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.Text = Properties.Resource.DownloadTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("DownloadTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.Download;
            this.ToolTipText = Properties.Resource.DownloadToolTipText;
            this.Universal = true;
            SetLaunchFunction(StartDownload);
            DisplayTypeLock = true;
        }

        public abstract void StartDownload();

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // DownloadActionButton
            // 
            this.Name = "DownloadActionButton";
            this.Size = new System.Drawing.Size(41, 55);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
    #endregion DownloadActionButton

    #region UPloadActionButton
    /// <summary>
    /// Summary description for UploadActionButton.
    /// </summary>
    public abstract class UploadActionButton : CorrelationActionButton
    {
        private static ILog logger = LogManager.GetLogger(typeof(UploadActionButton));

        /// <summary>
        /// Localized upload title kept for subclasses.
        /// </summary>
        protected String uploadTitle = Properties.Resource.UploadTitle;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Same sequence as DownloadActionButton: the mode is switched to the StartUpload function
        /// and then locked.
        /// </summary>
        public UploadActionButton()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.Text = Properties.Resource.UploadTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("UploadTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.Upload;
            this.ToolTipText = Properties.Resource.UploadToolTipText;
            this.Universal = true;
            SetLaunchFunction(StartUpload);
            DisplayTypeLock = true;
        }

        public abstract void StartUpload();

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // UploadActionButton
            // 
            this.Name = "UploadActionButton";
            this.Size = new System.Drawing.Size(41, 55);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Component Designer generated code
    }
    #endregion UPloadActionButton
    #region DeviceLogixActionButton
    /// <summary>
    /// A click disables the button and asks m_deviceLogixHandler to launch an editor. The handler
    /// reports back through LaunchEditorResultHandler, which shows any error and re-enables the
    /// button only when no editor remains open. The handler must be assigned by a subclass or
    /// caller before the first click.
    /// </summary>
    public class DeviceLogixActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        protected IDeviceLogixActionHandler m_deviceLogixHandler;
        protected ThreadInvoker m_mainInvoker = null;

        public DeviceLogixActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Captured at construction and used afterwards to post the enable-state update and the
            // error display through this invoker.
            m_mainInvoker = ThreadInvoker.Current;
            this.Text = Properties.Resource.DeviceLogixTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("DeviceLogixTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.DeviceLogix;
            this.ToolTipText = Properties.Resource.DeviceLogixToolTipText;
            this.OfflineAndOnline = true;
            this.Universal = false;
            SetLaunchFunction(LaunchDeviceLogixEditor);
            DisplayTypeLock = true;
        }

        public void LaunchDeviceLogixEditor()
        {
            // Disabled before the request, so a second click cannot start another launch while the
            // first is pending.
            this.Enabled = false;
            m_deviceLogixHandler.LaunchDeviceLogixEditor(m_mainInvoker, LaunchEditorResultHandler);
        }

        /// <summary>
        /// Skips everything once the button is disposed. The enable update is queued with
        /// BeginThreadInvoke and carries the handler's IsAnyEditorLaunched answer at callback time.
        /// </summary>
        private void LaunchEditorResultHandler(BasicObjects.ResponseMessage response)
        {
            if (!this.IsDisposed)
            {
                TaskManager.ShowIfError(response.ResultInfo, Win32WindowWrapper.CurrentProcessWindow,m_mainInvoker);
                m_mainInvoker.BeginThreadInvoke(new Action<bool>(UpdateEditorEnabled), m_deviceLogixHandler.IsAnyEditorLaunched());
            }
        }

        /// <summary>
        /// Enabled exactly when no editor is open. For example, true disables the button and false
        /// enables it.
        /// </summary>
        public void UpdateEditorEnabled(bool isEditorOpen)
        {
            if (!isEditorOpen)
                this.Enabled = true;
            else
                this.Enabled = false;
        }

        public override ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            // When a handler exists, the setter stops its monitor, detaches the
            // main-window-closing handler, and closes this button's editor if one is open.
            // Supported is then forced to false before the base setter runs. That base call
            // therefore takes the unsupported path and closes any open dialog and host view
            // instead of updating them.
            set
            {
                if (m_deviceLogixHandler.IsNotNull())
                {
                    m_deviceLogixHandler.StopEventMonitor();
                    UDCHost.OnMainWindowClosing -= new UDCHostHandler(UDCHost_OnMainWindowClosing);
                    if (m_deviceLogixHandler.IsMyEditorLaunched())
                    {
                        m_deviceLogixHandler.CloseDeviceLogixEditor();
                    }
                }
                Supported = false;
                base.CurrentModulePort = value;
            }
        }
        
        /// <summary>
        /// Returns success when this button's editor is not open. If it is open and its
        /// configuration fails verification, the user is prompted with No as the default. Answering
        /// No returns a canceled result and leaves the editor open. Any other path closes the
        /// editor and returns success.
        /// </summary>
        protected BasicObjects.ResultInfo UDCHost_OnMainWindowClosing(object sender, EventArgs e)
        {
            if (m_deviceLogixHandler.IsMyEditorLaunched())
            {
                if (!m_deviceLogixHandler.VerifyEditorConfiguration() &&
                    MessageBoxLocalized.Show(Properties.Resource.CloseEditorInvalidLogicPrompt, DeviceName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return BasicObjects.ResultInfo.GetCanceledResult();
                m_deviceLogixHandler.CloseDeviceLogixEditor();
            }
            return BasicObjects.ResultInfo.GetSuccessResult();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
    #endregion DeviceLogixActionButton

    #region DiagnosticListActionButton
    /// <summary>
    /// Summary description for DiagnosticListActionButton.
    /// </summary>
    public class DiagnosticListActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Launches as a modal dialog or host view, like the other non-function buttons.
        /// OfflineAndOnline is false here, unlike most siblings.
        /// </summary>
        public DiagnosticListActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.Text = Properties.Resource.DiagnosticsTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("DiagnosticsTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.NewDiagnostics;
            this.ToolTipText = Properties.Resource.DiagnosticsToolTipText;
            this.OfflineAndOnline = false;
            this.Universal = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticListActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Component Designer generated code

    }
    #endregion DiagnosticListActionButton

    #region DiagramsActionButton
    /// <summary>
    /// Sets DisplayTypeLock without registering a function, so a later SetLaunchFunction cannot
    /// move it to FUNCTION. It stays a modal dialog unless the host setter picks HOSTVIEW. The
    /// wizard browser is fetched once at construction for subclasses.
    /// </summary>
    public abstract class DiagramsActionButton : ActionButton
    {
        protected Wizards.IWizardBrowser m_wizardBrowser;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public DiagramsActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            m_wizardBrowser = Wizards.WizardBrowseReference.GetWizardBrowser();

            this.Text = Properties.Resource.DiagramsTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("DiagramsTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.Diagrams2;
            this.ToolTipText = Properties.Resource.DiagramsToolTipText;
            this.OfflineAndOnline = true;
            this.Universal = false;

            DisplayTypeLock = true;
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Component Designer generated code
    }
    #endregion DiagramsActionButton

    #region FaultActionButton
    /// <summary>
    /// Summary description for FaultActionButton.
    /// </summary>
    public class FaultActionButton : ActionButton
    {
        /// <summary>
        /// Alternative titles, tooltips and images for subclasses to choose from. The constructor
        /// itself sets no Text or Image, so only the resources applied by InitializeComponent and
        /// any subclass assignments set what is shown.
        /// </summary>
        protected String faultsAlarmsTitle = Properties.Resource.FaultsAlarmsTitle;
        protected String faultAlarmsToolTipText = Properties.Resource.FaultAlarmToolTipText;
        protected String faultsTitle = Properties.Resource.FaultsTitle;
        protected String faultsToolTipText = Properties.Resource.FaultsToolTipText;
        protected String eventsTitle = Properties.Resource.EventsTitle;
        protected String eventsToolTipText = Properties.Resource.EventsToolTipText;
        protected Image eventImage = Properties.Resource.Event;
        protected Image faultImage = Properties.Resource.Fault;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public FaultActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.OfflineAndOnline = false;
            this.Universal = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Component Designer generated code
    }
    #endregion FaultActionButton

    #region ParameterListActionButton
    /// <summary>
    /// A plain dialog or host-view button that sets its own title, image and tooltip from
    /// resources.
    /// </summary>
    public class ParameterListActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public ParameterListActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.Text = Properties.Resource.ParametersTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("ParametersTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.Parameters;
            this.ToolTipText = Properties.Resource.ParametersTooltipText;
            this.OfflineAndOnline = true;
            this.Universal = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterListActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Component Designer generated code
    }
    #endregion ParameterListActionButton

    #region ProcessDisplayActionButton
    /// <summary>
    /// Launches the same way as ParameterListActionButton, with the process display title, image
    /// and tooltip.
    /// </summary>
    public class ProcessDisplayActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public ProcessDisplayActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.Text = Properties.Resource.ProcessDisplayTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("ProcessDisplayTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.ProcessDisplay;
            this.ToolTipText = Properties.Resource.ProcessDisplayTooltipText;
            this.OfflineAndOnline = true;
            this.Universal = false;
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterListActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Component Designer generated code
    }
    #endregion ProcessDisplayActionButton
    #region PropertiesActionButton
    /// <summary>
    /// The only button here that reports an apply button. On a host with the persistent
    /// on-screen-manager bit, that makes LaunchHostView pass true to the host.
    /// </summary>
    public class PropertiesActionButton : ActionButton
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public PropertiesActionButton()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.Text = Properties.Resource.PropertiesTitle;
            this.SortText = Properties.Resource.ResourceManager.GetString("PropertiesTitle", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            this.Image = Properties.Resource.iProperties;
            this.ToolTipText = Properties.Resource.PropertiesToolTipText;
            this.OfflineAndOnline = true;
            this.Universal = false;
        }

        /// <summary>
        /// LaunchHostView reads this override when it builds the IUDCHost2 flag.
        /// </summary>
        public override bool WindowHasApplyButton
        {
            get
            {
                return true;
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesActionButton));
            resources.ApplyResources(this, "$this");
        }
        #endregion Component Designer generated code
    }
    #endregion PropertiesActionButton
    #endregion SubClasses
}
