/*
 * Hosts the recipe editor in a WinForms UserControl and picks its content from the current
 * application's platform. WPF-capable platforms get a RecipeUserControl bound to a RecipeViewModel
 * inside an ElementHost; every other platform gets a WinForms RecipeControl. InitializeComponent
 * ends by calling InitializeEditor, so the editor is built before the constructor subscribes to
 * shell selection events and to language, tag, close and save events. Language and tag-list events
 * only set flags, which OnElementValueChanged clears when a frame showing a RecipeToolWindow
 * becomes active. Text refresh, data reload and copy/paste all dispatch on CurrentPlatformType to
 * whichever editor was built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel;
using System.Windows;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcStatusPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcRecipePackage.ViewModel;
using System.Runtime.Remoting.Channels;
using System.Windows.Threading;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using System.Windows.Media;

namespace JALROTIX.PVcRecipePackage
{
    public class UserControlWPFContainer : UserControl, IVsSelectionEvents
    {
        /// <summary>
        /// 70 is 0x46, the Win32 WM_WINDOWPOSCHANGING message id checked in WndProc.
        /// </summary>
        protected const int WM_WINDOWPOSCHANGING = 70;
        #region Member Variables

        /// <summary>
        /// Starts as Undefined, so the first InitializeEditor call with a known platform builds an
        /// editor; if the platform is still Undefined, the values match and no editor is built.
        /// </summary>
        PlatformTypeEnum CurrentPlatformType = PlatformTypeEnum.Undefined;
        /// <summary>
        /// Set only when the WinForms editor is built; RecipeService reads it to gather report
        /// data.
        /// </summary>
        public RecipeControl RecipeControlWinform { get; set; }
        public RecipeUserControl RecipeControlWpf { get; set; }
        /// <summary>
        /// Also the WPF editor's DataContext; it stays null until the WPF branch runs.
        /// </summary>
        private RecipeViewModel _ViewModel;

        /// <summary>
        /// Pending-work flags set by the global events and cleared in OnElementValueChanged once
        /// the recipe window becomes active.
        /// </summary>
        bool m_AppLanguageTextChanged = false;
        bool m_TagListChanged = false;

        private IContainer components;
        /// <summary>
        /// Non-null only after the WPF editor is built; WndProc checks it before restyling the WPF
        /// child.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost wpfElementHost;

        #endregion

        #region Constructors/Destructors
        public UserControlWPFContainer()
        {
            // InitializeComponent also builds the editor through InitializeEditor, so the editor
            // exists before any event subscription below.
            InitializeComponent();

            IVsMonitorSelection selectionMonitor = Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            if (null != selectionMonitor)
            {
                uint cookieSelection;
                // Registers this control as an IVsSelectionEvents listener, which is what drives
                // OnElementValueChanged.
                selectionMonitor.AdviseSelectionEvents(this, out cookieSelection);
            }

            // Subscribe to global events for operation in this sub-process.
            IPVcEventPublisher cWhosDown = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (cWhosDown != null)
            {
                // These handlers only set flags; the refresh itself waits until the recipe window
                // is activated.
                cWhosDown.SubscribePVcLocaleManagerEvent<EventArgs>(PVcLocaleManagerEventType.AppLanguageTextChanged, OnAppLanguageTextChanged);
                cWhosDown.SubscribePVcTagManagerEvent<EventArgs>(PVcTagManagerEventType.TagListChanged, OnTagListChanged);
            }

            // Subscribe to global events for application close and save
            IPVcPrjOrgService cWhosUp = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (null != cWhosUp)
            {
                cWhosUp.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationClosed, OnApplicationClosed);
                cWhosUp.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.ApplicationSaved, OnApplicationSaved);
            }
        }

        #endregion

        #region Overrides

        protected override void OnSizeChanged(EventArgs e)
        {
            // BeginInvoke needs a window handle, so it is used only once the handle exists,
            // outside the designer; it queues the base resize handling to run after the current
            // message instead of inside it.
            if (!DesignMode && IsHandleCreated)
            {
                BeginInvoke(new Action(() => UpdateSize(e)));
            }
            else
            {
                UpdateSize(e);
            }
        }

        [System.Security.SecuritySafeCritical]
        protected override void WndProc(ref Message m)
        {
            // On each window-position change, the WPF child's background is reset to the system
            // Control colour, the same colour InitializeComponent gives this control's BackColor.
            if (m.Msg == WM_WINDOWPOSCHANGING)
            {

                System.Drawing.Color c = System.Drawing.SystemColors.Control;

                if (wpfElementHost != null && wpfElementHost.Child != null)
                {
                    System.Windows.Controls.UserControl wpfControl = wpfElementHost.Child as System.Windows.Controls.UserControl;
                    if (wpfControl != null)
                    {
                        wpfControl.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
                    }
                }
            }
            base.WndProc(ref m);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Calls base.OnSizeChanged directly so the deferred call does not re-enter the override
        /// and queue itself again.
        /// </summary>
        private void UpdateSize(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        #endregion

        #region Public Methods

        public void EnableWindow(bool flag)
        {
        }

        #endregion

        /// <summary>
        /// Returns Undefined when the project organizer service is not available.
        /// </summary>
        PlatformTypeEnum GetCurrentPlatformType()
        {
            PlatformTypeEnum platformType = PlatformTypeEnum.Undefined;

            IPVcPrjOrgService cWhosUp = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (cWhosUp == null) return platformType;
            PVcApplication app = cWhosUp.GetCurrentApplicationInfo();
            platformType = app.Platform.PlatformType;
            return platformType;
        }

        Control CreateChildEditorControl()
        {
            Control childControl = null;
            // The default label sits with the WinForms cases, so any platform not listed,
            // including Undefined, gets the WinForms editor.
            switch (CurrentPlatformType)
            {
                case PlatformTypeEnum.WebPlatform:
                case PlatformTypeEnum.DotNetPlatformWPF:
                case PlatformTypeEnum.DotNetPlatform4:
                    RecipeControlWpf = new RecipeUserControl();
                    _ViewModel = new RecipeViewModel();
                    // Reading Handle creates this control's window handle if it does not exist
                    // yet.
                    _ViewModel.OwnerHandle = Handle;
                    RecipeControlWpf.DataContext = _ViewModel;

                    wpfElementHost = new System.Windows.Forms.Integration.ElementHost();
                    wpfElementHost.Child = RecipeControlWpf;
                    childControl = wpfElementHost;
                    break;

                // all of the Winforms platforms
                default:
                case PlatformTypeEnum.DotNetPlatformWinForm:
                case PlatformTypeEnum.WindowsCE2005Platform:
                case PlatformTypeEnum.WindowsCE2013Platform:
                case PlatformTypeEnum.eQute:
                case PlatformTypeEnum.NativeWindowsCEPlatform_DX1DARGB565:
                case PlatformTypeEnum.NativeWindowsCEPlatform_VGARGB565:
                case PlatformTypeEnum.NativeWindowsCEPlatform_VGARGB8888:
                case PlatformTypeEnum.QNXPlatformRGB565:
                    RecipeControlWinform = new RecipeControl();
                    // AutoSize is set only for the WinForms editor.
                    this.AutoSize = true;

                    RecipeControlWinform.InitializeEditor();

                    childControl = RecipeControlWinform;
                    break;
            }

            return childControl;
        }
        /// <summary>
        /// Initialize editor control
        /// </summary>
        public void InitializeEditor()
        {
            PlatformTypeEnum platformType = GetCurrentPlatformType();
            // If the platform has not changed, the existing editor is kept and only its data is
            // reloaded. Example: a second call with the WinForm platform just calls
            // RecipeControl.InitializeEditor again.
            if (this.CurrentPlatformType == platformType)
            {
                InitializeViewModel();
                return;
            }

            CurrentPlatformType = platformType;

            Control controlEditor = CreateChildEditorControl();

            // Removes the previous editor before the new one is added; the RecipeControlWpf and
            // RecipeControlWinform references are not cleared.
            this.Controls.Clear();
            this.SuspendLayout();

            controlEditor.Location = new System.Drawing.Point(0, 0);
            controlEditor.Name = "RecipeEditorControl";
            controlEditor.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            controlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            // With Dock set to Fill, layout sizes the editor to this control, so this initial size
            // is replaced.
            controlEditor.Size = new System.Drawing.Size(361, 307);
            controlEditor.TabIndex = 0;
            controlEditor.Text = "RecipeEditorControl";

            // 
            // RecipeEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(controlEditor);
            this.Name = "RecipeEditorControl";

            // Passing false resumes layout without forcing an immediate layout pass.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// load recipe from file
        /// </summary>
        public void InitializeViewModel()
        {
            // Reloads data on the editor matching the current platform; each branch checks for
            // null, so nothing happens before an editor exists.
            switch (CurrentPlatformType)
            {
                case PlatformTypeEnum.WebPlatform:
                case PlatformTypeEnum.DotNetPlatformWPF:
                case PlatformTypeEnum.DotNetPlatform4:
                    if (_ViewModel != null)
                    {
                        _ViewModel.LoadRuntimeData();
                    }
                    break;
                default:
                    if (this.RecipeControlWinform != null)
                    {
                        RecipeControlWinform.InitializeEditor();
                    }
                    break;
            }
        }

        /// <summary>
        /// Update strings in the editor with translated strings
        /// </summary>
        /// <param name="refresh"></param>
        public void InvalidateText(bool refresh)
        {
            // The refresh argument is not passed on; the WinForms editor always receives true.
            switch (CurrentPlatformType)
            {
                case PlatformTypeEnum.WebPlatform:
                case PlatformTypeEnum.DotNetPlatformWPF:
                case PlatformTypeEnum.DotNetPlatform4:
                    if (_ViewModel != null)
                    {
                        _ViewModel.RefreshText();
                    }
                    break;
                default:
                    // Checked like InitializeViewModel, as the WinForms editor may not have
                    // been created.
                    if (this.RecipeControlWinform != null)
                    {
                        RecipeControlWinform.InvalidateText(true);
                    }
                    break;
            }
        }

        #region Standard Commands

        public void Copy()
        {
            // On WinForms platforms the copy is forwarded to RecipeControl.
            switch (CurrentPlatformType)
            {
                case PlatformTypeEnum.WebPlatform:
                case PlatformTypeEnum.DotNetPlatformWPF:
                case PlatformTypeEnum.DotNetPlatform4:
                    if (RecipeControlWpf.DataContext != null)
                    {
                    }
                    break;
                default:
                    RecipeControlWinform.Copy();
                    break;
            }
        }

        public void Cut()
        {
        }

        public void Paste()
        {
            switch (CurrentPlatformType)
            {
                case PlatformTypeEnum.WebPlatform:
                case PlatformTypeEnum.DotNetPlatformWPF:
                case PlatformTypeEnum.DotNetPlatform4:
                    if (RecipeControlWpf.DataContext != null)
                    {
                    }
                    break;
                default:
                    RecipeControlWinform.Paste();
                    break;
            }
        }

        public void Delete()
        {
        }

        public void SelectAll()
        {
        }

        /// <summary>
        /// All five Can* queries return true, regardless of platform or selection.
        /// </summary>
        public bool CanCopy()
        {
            return true;
        }

        public bool CanCut()
        {
            return true;
        }

        public bool CanPaste()
        {
            return true;
        }

        public bool CanDelete()
        {
            return true;
        }

        public bool CanSelectAll()
        {
            return true;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Only records the change; text is refreshed when the recipe window is next activated.
        /// </summary>
        private void OnAppLanguageTextChanged(object sender, EventArgs args)
        {
            m_AppLanguageTextChanged = true;
        }

        private void OnTagListChanged(object sender, EventArgs args)
        {
            m_TagListChanged = true;
        }

        private void OnApplicationClosed(object sender, EventArgs args)
        {

        }

        private void OnApplicationSaved(object sender, EventArgs args)
        {

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Always refreshes with true, through the same per-platform dispatch as InvalidateText.
        /// </summary>
        void RefreshText()
        {
            InvalidateText(true);
        }

        void RefreshTagName()
        {

        }
        #endregion

        #region IVsSelectionEvents Implementations
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            // Reacts only to changes of the active window or document frame; every other element
            // change returns S_OK without doing anything.
            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame || elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                IVsWindowFrame windowFrame = varValueNew as IVsWindowFrame;
                if (windowFrame != null)
                {
                    object pvar;
                    // The frame's DocView is compared with RecipeToolWindow, so only activation of
                    // the recipe window applies the pending refreshes.
                    int hr = windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out pvar);
                    if (!ErrorHandler.Failed(hr))
                    {
                        RecipeToolWindow recipeToolWindow = pvar as RecipeToolWindow;
                        if (recipeToolWindow != null)
                        {
                            if (m_AppLanguageTextChanged)
                            {
                                // Invalidate all string languages.
                                RefreshText();
                                // Cleared after the refresh, so later activations do nothing until
                                // the language changes again.
                                m_AppLanguageTextChanged = false;
                            }

                            if (m_TagListChanged)
                            {
                                RefreshTagName();
                                m_TagListChanged = false;
                            }
                        }
                    }
                }
            }

            return VSConstants.S_OK;
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return VSConstants.S_OK;
        }
        #endregion


        #region IDisposable Implementation

        /// <summary>
        /// Only the designer components container is disposed here; the rest is left to the base
        /// UserControl.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // UserControlWPFContainer
            // 
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "UserControlWPFContainer";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(793, 614);
            this.ResumeLayout(false);

            InitializeEditor();
        }

        #endregion

    }
}
