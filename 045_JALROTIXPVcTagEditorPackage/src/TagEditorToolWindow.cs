/*
 * Hosts the tag editor control in a single-instance Visual Studio tool window and connects it to
 * the shell. Once sited, the pane subscribes to the project organizer's Create and Close events
 * and the validation Started and Complete events, then initializes the editor. Validation events
 * disable and then re-enable the control, and each Create event initializes it again. Exec sends
 * the standard edit commands (copy, cut, paste, delete, undo, redo, select all) to the control,
 * and QueryStatus asks the control whether each one is enabled. If a show notification arrives
 * while no application is open, the pane posts a hide of its own frame to the UI thread.
 */
using System.Windows.Forms;
using System;
using System.Runtime.InteropServices;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Constants = Microsoft.VisualStudio.OLE.Interop.Constants;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using System.Threading;
using System.ComponentModel.Design;

namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    ///
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    ///
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [Guid("93062c96-7134-4b7c-9314-d606df1c7052")]
    public class TagEditorToolWindow : ToolWindowPane, IOleCommandTarget, IVsWindowFrameNotify3
    {
        /// <summary>
        /// Created in the constructor and never replaced, so Window, the command handlers and the
        /// event handlers all act on the same control instance.
        /// </summary>
        private TagEditorControl control;
        /// <summary>
        /// Set while a hide is pending on the UI thread, so repeated OnShow calls start only one;
        /// CloseToolWindow clears it after the hide.
        /// </summary>
        private bool m_IsClosing = false;
        /// <summary>
        /// Standard constructor for the tool window.
        /// </summary>
        public TagEditorToolWindow() :
            base(null)
        {
            // Set the window title reading it from the resources.
            this.Caption = PVcTagEditorPkgStrRes.WindowTitle;
            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;
            //
            control = new TagEditorControl();
        }

        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
       override public IWin32Window Window
        {
            // The shell hosts whatever this returns. It is available before OnCreate runs because
            // the control is built in the constructor.
            get
            {
                return control;
            }
        }

        /// <summary>
        /// Runs after the pane is sited, so GetService can reach other packages' services here but
        /// not in the constructor. Each service is optional: if a lookup returns null, its
        /// subscriptions are skipped and the editor is still initialized.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            // The delegates are built before the service lookups. OnClose builds equal ones, with
            // the same target and method, to unsubscribe.
            EventHandler<EventArgs> appCreatedFunc = new EventHandler<EventArgs>(this.OnApplicationCreated);
            EventHandler<EventArgs> appClosedFunc = new EventHandler<EventArgs>(this.OnApplicationClosed);

            // If this service is missing, no project events are subscribed and the caption from
            // the constructor is kept.
            IPVcPrjOrgService svc = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (svc != null)
            {
                svc.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.Create, appCreatedFunc);
                svc.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.Close, appClosedFunc);
                // Caption changes based on editor type
                if (svc.GetPVcShellEnvironment() == PVcShellEnvironment.CCW)
                    this.Caption = PVcTagEditorPkgStrRes.WindowTitleCCW;
            }
            // The validation subscriptions do not depend on the project organizer service; either
            // service may be present without the other.
            IValidationUIService uiSvc = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (uiSvc != null)
            {
                EventHandler<EventArgs> validationStarted = new EventHandler<EventArgs>(this.OnValidationStarted);
                uiSvc.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.Started, validationStarted);
                EventHandler<EventArgs> validationComplete = new EventHandler<EventArgs>(this.OnValidationComplete);
                uiSvc.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.Complete, validationComplete);
            }
            // Runs unconditionally here, and again from OnApplicationCreated each time the project
            // organizer raises Create.
            InitializeEditor();
        }

        /// <summary>
        /// Calls the base first, then undoes the four subscriptions made in OnCreate. It uses fresh
        /// delegate instances, which compare equal to the earlier ones because C# delegate equality
        /// checks target and method. A missing service is skipped, as in OnCreate.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            EventHandler<EventArgs> appCreatedFunc = new EventHandler<EventArgs>(this.OnApplicationCreated);
            EventHandler<EventArgs> appClosedFunc = new EventHandler<EventArgs>(this.OnApplicationClosed);

            IPVcPrjOrgService svc = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (svc != null)
            {
                svc.UnsubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.Create, appCreatedFunc);
                svc.UnsubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.Close, appClosedFunc);
            }
            IValidationUIService uiSvc = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (uiSvc != null)
            {
                EventHandler<EventArgs> validationStarted = new EventHandler<EventArgs>(this.OnValidationStarted);
                uiSvc.UnsubscribePVcValidationEvent(PVcValidationUIPackageEventType.Started, validationStarted);
                EventHandler<EventArgs> validationComplete = new EventHandler<EventArgs>(this.OnValidationComplete);
                uiSvc.UnsubscribePVcValidationEvent(PVcValidationUIPackageEventType.Complete, validationComplete);
            }
        }

        /// <summary>
        /// There is no nesting count. A Started event disables input and the next Complete
        /// re-enables it, so with two overlapping runs input comes back on the first Complete.
        /// </summary>
        private void OnValidationStarted(object sender, EventArgs args)
        {
            // disable window from getting input
            control.EnableWindow(false);
        }
        private void OnValidationComplete(object sender, EventArgs args)
        {
            // enable window to get input
            control.EnableWindow(true);
        }

        private void OnApplicationCreated(object sender, EventArgs args)
        {
            InitializeEditor();
        }
        /// <summary>
        /// Subscribed and unsubscribed like the Create handler, but does nothing, so the editor
        /// keeps its current state when the application closes.
        /// </summary>
        private void OnApplicationClosed(object sender, EventArgs args)
        {
        }

        private void InitializeEditor()
        {
            control.InitializeEditor();
        }

        #region IOleCommandTarget Members

        /// <summary>
        /// Handles only the standard 97 command set and never reads nCmdexecopt, pvaIn or pvaOut.
        /// For example, Copy in that group calls control.Copy and returns S_OK. An unlisted command
        /// in the group returns OLECMDERR_E_NOTSUPPORTED, and any other group returns
        /// OLECMDERR_E_UNKNOWNGROUP.
        /// </summary>
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, System.IntPtr pvaIn, System.IntPtr pvaOut)
        {
            // Every branch below either overwrites this value or returns directly.
            int retVal = (int)(Constants.OLECMDERR_E_NOTSUPPORTED);
            if (pguidCmdGroup == Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97)
            {
                switch (nCmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Copy:
                        control.Copy();
                        retVal = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Cut:
                        control.Cut();
                        retVal = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Paste:
                        control.Paste();
                        retVal = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Delete:
                        control.Delete();
                        retVal = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Undo:
                        control.Undo();
                        retVal = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Redo:
                        control.Redo();
                        retVal = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.SelectAll:
                        control.SelectAll();
                        retVal = VSConstants.S_OK;
                        break;

                    default:
                        return (int)(Constants.OLECMDERR_E_NOTSUPPORTED);
                }

            }
            else
            {
                retVal = (int)(Constants.OLECMDERR_E_UNKNOWNGROUP);
            }

            return retVal;
        }

        /// <summary>
        /// Reads and fills in only prgCmds[0], whatever cCmds says. A listed command is always
        /// marked supported, and ENABLED is added only when the matching control.CanX call returns
        /// true. For example, Undo with CanUndo false leaves cmdf as SUPPORTED alone, so the
        /// command appears disabled, and the method still returns S_OK.
        /// </summary>
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, System.IntPtr pCmdText)
        {

            int retVal = (int)(Constants.OLECMDERR_E_NOTSUPPORTED);
            // A null array is rejected before any element is read.
            if (prgCmds == null)
                return Microsoft.VisualStudio.VSConstants.E_INVALIDARG;
            if (pguidCmdGroup == Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97)
            {
                // Each case assigns cmdf rather than OR-ing into it, so any flags the caller had
                // set are replaced.
                switch ((int)prgCmds[0].cmdID)
                {
                    case (int)VSConstants.VSStd97CmdID.Copy:
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);
                            if (control.CanCopy())
                                prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    case (int)VSConstants.VSStd97CmdID.Cut:
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);
                            if (control.CanCut())
                                prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    case (int)VSConstants.VSStd97CmdID.Paste:
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);
                            if (control.CanPaste())
                                prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    case (int)VSConstants.VSStd97CmdID.Delete:
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);
                            if (control.CanDelete())
                                prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    case (int)VSConstants.VSStd97CmdID.Undo:
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);
                            if (control.CanUndo())
                                prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    case (int)VSConstants.VSStd97CmdID.Redo:
                        {
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);
                            if (control.CanRedo())
                                prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    case (int)VSConstants.VSStd97CmdID.SelectAll:
                        {
                            // Select All has no control query and is always reported as supported
                            // and enabled.
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                            retVal = VSConstants.S_OK;
                        }
                        break;
                    default:
                        return (int)(Constants.OLECMDERR_E_NOTSUPPORTED);
                }
            }
            else
            {
                retVal = (int)(Constants.OLECMDERR_E_UNKNOWNGROUP);
            }
            return retVal;
        }
        #endregion

        #region IVsWindowFrameNotify3 Members

        /// <summary>
        /// This callback and the others in this interface, except OnShow, do no work and return
        /// S_OK. It is separate from the protected OnClose override above and leaves
        /// pgrfSaveOptions unchanged.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            return VSConstants.S_OK;
        }

        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        public int OnMove(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// fShow is not read, so the check runs on every show notification, including those for
        /// hiding. If the project organizer reports no open application and this pane's frame
        /// exists, at most one hide is queued. The method always returns S_OK.
        /// </summary>
        public int OnShow(int fShow)
        {

            IPVcPrjOrgService svc = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (svc != null)
            {
                // Close tagEditorWindow so we dont reopen on application exit.
                if (!svc.IsApplicationOpen())
                {
                    IVsUIShell uiSvc = this.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell)) as Microsoft.VisualStudio.Shell.Interop.IVsUIShell;
                    if (uiSvc != null)
                    {
                        IVsWindowFrame winFrame = null;
                        // Same GUID as this class's Guid attribute, so the lookup finds this
                        // pane's own frame.
                        Guid win = new Guid(GuidList.guidToolWindowPersistanceString);
                        // FTW_fFindFirst only finds an existing frame and does not create one. If
                        // none exists, winFrame stays null and nothing is queued.
                        uiSvc.FindToolWindow((uint)(__VSFINDTOOLWIN.FTW_fFindFirst), ref win, out winFrame);
                        if (winFrame != null)
                        {
                            if (!m_IsClosing)
                            {
                                m_IsClosing = true;
                                // The hide is posted to the UI thread, not run inside this
                                // notification; m_IsClosing stops a second hide from starting
                                // before the first one finishes.
                                control.BeginInvoke(new MethodInvoker(this.CloseToolWindow));
                            }
                        }
                    }
                }
            }
            return VSConstants.S_OK;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// Posted to the UI thread from OnShow. Any exception is swallowed; in that case
        /// m_IsClosing stays set, and later OnShow calls start no new hide.
        /// </summary>
        private void CloseToolWindow()
        {
            try
            {
                IVsUIShell uiSvc = this.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell)) as Microsoft.VisualStudio.Shell.Interop.IVsUIShell;
                if (uiSvc != null)
                {
                    IVsWindowFrame winFrame = null;
                    Guid win = new Guid(GuidList.guidToolWindowPersistanceString);
                    uiSvc.FindToolWindow((uint)(__VSFINDTOOLWIN.FTW_fFindFirst), ref win, out winFrame);
                    if (winFrame != null)
                    {
                        // Hide only hides the frame; it does not close or destroy the pane.
                        winFrame.Hide();
                    }
                }
                // Reached even when the shell service or the frame is missing, so a later OnShow
                // can queue another hide.
                m_IsClosing = false;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Reports the given hierarchy item to the shell's selection tracking as if it were
        /// selected. Nothing happens when hierarchy is null or when the ITrackSelection service
        /// cannot be cast to IVsTrackSelectionEx.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            // HACK: send me a hierarchy and itemId so I can pretend they are
            // selected.  Somehow my TrackSelection service doesn't work
            // in VGDE...
            if (hierarchy != null)
            {
                IVsTrackSelectionEx trackSel = GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
                if (trackSel != null)
                {
                    IntPtr hier = IntPtr.Zero;
                    try
                    {
                        // GetComInterfaceForObject returns an interface pointer with its reference
                        // count raised, so the pointer must be released whether or not
                        // OnSelectChangeEx succeeds.
                        hier =
                            Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                        // The null multi-select argument reports a single item, and
                        // SELCONTAINER_DONTCHANGE leaves the current selection container in place.
                        trackSel.OnSelectChangeEx(hier, itemId, null,
                                        VSConstants.SELCONTAINER_DONTCHANGE);
                    }
                    finally
                    {
                        // Release runs only when a pointer was obtained; if
                        // GetComInterfaceForObject threw, hier is still zero.
                        if (hier != IntPtr.Zero)
                            Marshal.Release(hier);
                    }
                }
            }
        }

    }
}
