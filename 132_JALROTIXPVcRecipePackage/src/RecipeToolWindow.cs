/*
 * Hosts the recipe editor, a UserControlWPFContainer, as a Visual Studio tool window and routes
 * shell traffic into it. OnCreate subscribes to application-created and application-closed events
 * from the project-organizer service, language changes from the bridge publisher, and validation
 * start and completion from the validation UI service. The editor is disabled while validation
 * runs and reinitialized when an application is created, and OnClose unsubscribes the same
 * handlers. The standard Cut, Copy, Paste, Delete and SelectAll commands are queried and executed
 * against the control. Frame notifications keep Width and Height current, and OnShow pushes them
 * to the control; when no application is open, OnShow hides the window from a worker thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows.Forms.Integration;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;

using System.Windows;
using System.Windows.Controls;


namespace JALROTIX.PVcRecipePackage
{
    [Guid(GuidList.guidToolWindowPersistanceString)]
    public class RecipeToolWindow : ToolWindowPane, IOleCommandTarget, IVsWindowFrameNotify3
    {
        /// <summary>
        /// Created in the constructor, so it already exists when the shell reads Window and when
        /// any event handler below calls into it.
        /// </summary>
        private UserControlWPFContainer control = null;

        public RecipeToolWindow() : base(null)
        {
            this.Caption = PVcRecipePkgStrRes.WindowTitle;
            // The bitmap resource ID and index select the window's icon from the package
            // resources.
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;

            control = new UserControlWPFContainer();
            // Fill docking makes the hosted container take up the whole frame client area.
            control.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        #region Overridden Methods

        /// <summary>
        /// The shell hosts this Win32 window inside the tool window frame, so the container itself
        /// is the pane's content.
        /// </summary>
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return control;
            }
        }

       protected override void OnCreate()
        {
            // The base class runs first; the GetService calls after it depend on the pane being
            // sited.
            base.OnCreate();

            // Subscribe events
            EventHandler<EventArgs> appCreatedHandler = new EventHandler<EventArgs>(OnApplicationCreated);
            // Delegates to instance methods compare equal when target and method match, so OnClose
            // builds equal delegates instead of storing these ones.
            EventHandler<EventArgs> appClosedHandler = new EventHandler<EventArgs>(OnApplicationClosed);

            // Each of the three services is optional; when one is missing, its subscriptions are
            // skipped without an error.
            IPVcPrjOrgService prjOrgSvc = GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (prjOrgSvc != null)
            {
                prjOrgSvc.SubscribePVcProjectOrganizerEvent(
                    PVcProjectOrganizerEventType.ApplicationCreated, appCreatedHandler);

                prjOrgSvc.SubscribePVcProjectOrganizerEvent(
                    PVcProjectOrganizerEventType.ApplicationClosed, appClosedHandler);

                // In the CCW shell environment the caption set in the constructor is replaced with
                // a different title.
                if (prjOrgSvc.GetPVcShellEnvironment() == PVcShellEnvironment.CCW)
                {
                    Caption = PVcRecipePkgStrRes.WindowTitleCCW;
                }
            }

            // The object is requested under SPVcBridgeServices and then cast to
            // IPVcEventPublisher; if it does not implement that interface, the result is null and
            // no language subscription is made.
            IPVcEventPublisher svcEventPublisher = GetService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
            if (svcEventPublisher != null)
            {
                EventHandler<EventArgs> appLanguageHandler = new EventHandler<EventArgs>(OnAppLanguageChanged);
                svcEventPublisher.SubscribePVcLocaleManagerEvent(PVcLocaleManagerEventType.LanguageChanged, appLanguageHandler);
            }

            IValidationUIService validationSvc = GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (validationSvc != null)
            {
                EventHandler<EventArgs> validationStartedHandler = new EventHandler<EventArgs>(OnValidationStarted);
                validationSvc.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationStarted, validationStartedHandler);

                EventHandler<EventArgs> validationCompleteHandler = new EventHandler<EventArgs>(OnValidationComplete);
                validationSvc.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationComplete, validationCompleteHandler);
            }
            // Runs whether or not any service was found, so the editor is always initialized once
            // when the pane is created.
            InitializeEditor();
        }

       protected override void OnClose()
       {
           // Mirrors OnCreate: base first, then every subscription made there is removed through
           // the same service lookups.
           base.OnClose();

           // UnSubscribe events
           EventHandler<EventArgs> appCreatedHandler = new EventHandler<EventArgs>(OnApplicationCreated);
           EventHandler<EventArgs> appClosedHandler = new EventHandler<EventArgs>(OnApplicationClosed);

           IPVcPrjOrgService prjOrgSvc = GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
           if (prjOrgSvc != null)
           {
               prjOrgSvc.UnsubscribePVcProjectOrganizerEvent(
                   PVcProjectOrganizerEventType.ApplicationCreated, appCreatedHandler);

               prjOrgSvc.UnsubscribePVcProjectOrganizerEvent(
                   PVcProjectOrganizerEventType.ApplicationClosed, appClosedHandler);

           }

           IPVcEventPublisher svcEventPublisher = GetService(typeof(SPVcBridgeServices)) as IPVcEventPublisher;
           if (svcEventPublisher != null)
           {
               EventHandler<EventArgs> appLanguageHandler = new EventHandler<EventArgs>(OnAppLanguageChanged);
               svcEventPublisher.UnsubscribePVcLocaleManagerEvent(PVcLocaleManagerEventType.LanguageChanged, appLanguageHandler);
           }

           IValidationUIService validationSvc = GetService(typeof(SValidationUIService)) as IValidationUIService;
           if (validationSvc != null)
           {
               EventHandler<EventArgs> validationStartedHandler = new EventHandler<EventArgs>(OnValidationStarted);
               validationSvc.UnsubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationStarted, validationStartedHandler);

               EventHandler<EventArgs> validationCompleteHandler = new EventHandler<EventArgs>(OnValidationComplete);
               validationSvc.UnsubscribePVcValidationEvent(PVcValidationUIPackageEventType.ValidationComplete, validationCompleteHandler);
           }

       }

       /// <summary>
       /// Validation start disables the whole hosted control and validation completion re-enables
       /// it; the two calls are not counted, so nested starts are not tracked.
       /// </summary>
       private void OnValidationStarted(object sender, EventArgs args)
       {
           control.EnableWindow(false);
       }

       private void OnValidationComplete(object sender, EventArgs args)
       {
           control.EnableWindow(true);
       }
       #endregion

        #region Event Handlers

       /// <summary>
       /// A newly created application triggers a full editor reinitialization followed by a repaint
       /// of the container.
       /// </summary>
       private void OnApplicationCreated(object sender, EventArgs args)
       {
           InitializeEditor();
           control.Refresh();
       }

       private void OnApplicationClosed(object sender, EventArgs args)
       {
       }

        private void InitializeEditor()
       {
           control.InitializeEditor();
       }

       /// <summary>
       /// Asks the frame whether the window is on screen and passes that (nonzero means true) to
       /// InvalidateText. Nothing happens if Frame is not an IVsWindowFrame or if IsOnScreen does
       /// not return S_OK.
       /// </summary>
       private void OnAppLanguageChanged(object sender, EventArgs args)
       {
           IVsWindowFrame frame = Frame as IVsWindowFrame;
           if (frame != null)
           {
               int fDocked;
               int hr = frame.IsOnScreen(out fDocked);
               if (hr == VSConstants.S_OK)
               {
                   control.InvalidateText(fDocked != 0);
               }
           }
       }

       #region IOleCommandTarget Members

        /// <summary>
        /// Only the VSStd97 command group is handled. Copy, Cut, Paste, Delete and SelectAll each
        /// call the matching control method and return S_OK, other IDs in that group return
        /// OLECMDERR_E_NOTSUPPORTED, and every other group returns OLECMDERR_E_UNKNOWNGROUP. The
        /// execution options and the input and output pointers are ignored.
        /// </summary>
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int hr = (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;

            if (pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                switch (nCmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Copy:
                        control.Copy();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Cut:
                        control.Cut();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Paste:
                        control.Paste();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Delete:
                        control.Delete();
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.SelectAll:
                        control.SelectAll();
                        hr = VSConstants.S_OK;
                        break;
                    default:
                        return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            else
            {
                hr = (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP;
            }

            return hr;
        }

        /// <summary>
        /// A null command array returns E_INVALIDARG. For a recognized VSStd97 command, cmdf is set
        /// to SUPPORTED, and ENABLED is OR-ed in when the control's matching Can method returns
        /// true. For example, Copy with CanCopy true gives SUPPORTED|ENABLED, and with CanCopy
        /// false gives SUPPORTED alone.
        /// </summary>
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            int hr = (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;

            if (prgCmds == null)
            {
                return VSConstants.E_INVALIDARG;
            }
            

            // Starting flags
            if (pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                // Only the first entry of prgCmds is examined and updated, whatever the value of
                // cCmds.
                switch (prgCmds[0].cmdID)
                {
                    case (uint)VSConstants.VSStd97CmdID.Cut:
                        // All commands need at least this flag
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

                        // Enabled if can cut
                        if (control.CanCut())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Copy:
                        // All commands need at least this flag
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

                        // Enabled if can copy
                        if (control.CanCopy())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Paste:
                        // All commands need at least this flag
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

                        // Enabled if can Paste
                        if (control.CanPaste())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;
                    case (uint)VSConstants.VSStd97CmdID.Delete:
                        // All commands need at least this flag
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

                        // Enabled if can delete
                        if (control.CanDelete())
                        {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        hr = VSConstants.S_OK;
                        break;

                    case (uint)VSConstants.VSStd97CmdID.SelectAll:
                       // All commands need at least this flag
                       prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

                       // Enabled if can select all
                       if (control.CanSelectAll())
                       {
                          prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                       }
                       hr = VSConstants.S_OK;
                       break;

                    // For unlisted IDs in the group, cmdf is left untouched and
                    // OLECMDERR_E_NOTSUPPORTED is returned.
                    default:
                        hr = (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
                        break;
                }
            }
            else
            {
                hr = (int)OleConstants.OLECMDERR_E_UNKNOWNGROUP;
            }

            return hr;
        }

        #endregion

        #region IVsWindowFrameNotify3 Members

        /// <summary>
        /// This is the frame-notification OnClose, separate from the OnClose override above that
        /// removes the subscriptions; it leaves the save options unchanged and only returns S_OK.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            return VSConstants.S_OK;
        }

        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called to notify the window that it has moved
        /// </summary>
        public int OnMove(int x, int y, int w, int h)
        {
            // Only the size is stored; the x and y position are ignored.
            Width = w;
            Height = h;
            return VSConstants.S_OK;
        }

       /// <summary>
       /// Called to notify the window of a change in its show-state
       /// </summary>
       public int OnShow(int fShow)
       {
          // When the project-organizer service reports that no application is open, this frame is
          // found by its persistence GUID and hidden on a worker thread, unless a hide is already
          // pending. The size handling below runs in every case.
          IPVcPrjOrgService prjOrgSvc = GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
          if (prjOrgSvc != null && !prjOrgSvc.IsApplicationOpen())
          {
             IVsUIShell uiShell = GetService(typeof(SVsUIShell)) as IVsUIShell;
             if(uiShell != null)
             { 
                IVsWindowFrame wFrame = null;
                // This literal equals GuidList.guidToolWindowPersistanceString, the GUID on this
                // class's Guid attribute, so the lookup returns this window's own frame.
                Guid guidPersistenceSlot = new Guid("53717766-a383-49cb-ba25-861bf47f1d02");
                uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref guidPersistenceSlot, out wFrame);
                if (wFrame != null && ! m_IsClosing)
                {
                   // Set before the thread starts, so repeated OnShow calls made before
                   // CloseToolWindow finishes do not start more threads.
                   m_IsClosing = true;

                   System.Threading.Thread t = new System.Threading.Thread(CloseToolWindow);
                   t.Start();
                }
             }
          }
          switch ((__FRAMESHOW)fShow)
          {
             // Width and Height hold the values from the latest OnSize or OnMove call; if neither
             // has run yet, both are 0.
             case __FRAMESHOW.FRAMESHOW_WinShown:
                // Need to push the width and height to the HWND!
                this.control.Size = new System.Drawing.Size(Width, Height);
                break;
             case __FRAMESHOW.FRAMESHOW_WinHidden:
                break;
          }
          return VSConstants.S_OK;
       }

     

       /// <summary>
       /// Set by OnShow and cleared by CloseToolWindow after a hide attempt that throws no
       /// exception.
       /// </summary>
       private bool m_IsClosing = false;
       
       /// <summary>
       /// Closes the tool window
       /// </summary>
       private void CloseToolWindow()
       {
          // Runs on the worker thread started in OnShow. It looks up the same persistence slot and
          // hides the frame if one is found, and any exception is swallowed.
          try
          {
             IVsUIShell uiShell = GetService(typeof(SVsUIShell)) as IVsUIShell;
             if (uiShell != null)
             {
                IVsWindowFrame wFrame = null;
                Guid guidPersistenceSlot = new Guid("53717766-a383-49cb-ba25-861bf47f1d02");
                uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref guidPersistenceSlot, out wFrame);
                if (wFrame != null)
                {
                   wFrame.Hide();
                }
             }
             m_IsClosing = false;
          }
          catch (Exception)
          {
          }
       }
       
        /// <summary>
        /// Called to notify the window of a change in its size
        /// </summary>
        public int OnSize(int x, int y, int w, int h)
        {
            // Same bookkeeping as OnMove: the latest width and height are stored for OnShow, and
            // the position is ignored.
            Width = w;
            Height = h;
            return VSConstants.S_OK;
        }

       #endregion

        /// <summary>
        /// Last size reported by the frame; the values are read only when the window is shown.
        /// </summary>
        public int Height { get; set; }
        public int Width { get; set;}

        /// <summary>
        /// Publishes a hierarchy item as the current selection through the selection-tracking
        /// service. A null hierarchy, or a service that is not an IVsTrackSelectionEx, makes the
        /// call a no-op.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            if (hierarchy != null)
            {
                IVsTrackSelectionEx trackSelectionEx = GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
                if (trackSelectionEx != null)
                {
                    IntPtr htsel = IntPtr.Zero;
                    try
                    {
                        // GetComInterfaceForObject adds a reference to the returned pointer, so
                        // the finally block releases it even if OnSelectChangeEx throws.
                        htsel = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                        // A null multi-selection marks a single-item selection, and
                        // SELCONTAINER_DONTCHANGE leaves the current selection container in place.
                        trackSelectionEx.OnSelectChangeEx(htsel, itemId, null,
                            VSConstants.SELCONTAINER_DONTCHANGE);
                    }
                    finally
                    {
                        if (htsel != IntPtr.Zero)
                        {
                            Marshal.Release(htsel);
                        }
                    }
                }
            }
        }

        #endregion


    }
}
