using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using System.Threading;

namespace JALROTIX.PVcValidationUIPackage
{
    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    /// </summary>
    /// <remarks>
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    /// <para>
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </para>
    /// </remarks>
    [Guid("7185347e-46c5-4dad-99a7-e89da59a7e0c")]
    public class ValidationToolWindow : ToolWindowPane, IVsWindowFrameNotify3, IOleCommandTarget
    {
        /// <summary>
        /// The hosted user control; Window returns it to the shell and OnShow and the command
        /// handlers call into it.
        /// </summary>
        ValidationControl control;
        /// <summary>
        /// Set before the close thread starts and cleared by it, so repeated OnShow calls while a
        /// close is pending start only one thread.
        /// </summary>
        private bool m_IsClosing = false;

        /// <summary>
        /// Standard constructor for the tool window.
        /// </summary>
        public ValidationToolWindow() :
            base(null)
        {
            // Set the window title reading it from the resources.
            this.Caption = Resources.ToolWindowTitle;

            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;

            // Created in the constructor so Window can return it before the pane is sited.
            control = new ValidationControl();
        }

        override public System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return control;
            }
        }

        /// <summary>
        /// Points the shell selection at the given hierarchy item so the Properties window follows
        /// it; does nothing when hierarchy is null or the selection service is missing.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            if (hierarchy != null)
            {
                IVsTrackSelectionEx trackSel = GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
                if (trackSel != null)
                {
                    IntPtr pHier = IntPtr.Zero;
                    try
                    {
                        // GetComInterfaceForObject adds a COM reference, so the finally block must
                        // release it even when OnSelectChangeEx throws.
                        pHier = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                        trackSel.OnSelectChangeEx(pHier, itemId, null, VSConstants.SELCONTAINER_DONTCHANGE);
                    }
                    finally
                    {
                        if (pHier != IntPtr.Zero)
                        {
                            Marshal.Release(pHier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The frame notification methods other than OnShow return 0 (S_OK) and do nothing.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            return 0;
        }

        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return 0;
        }

        public int OnMove(int x, int y, int w, int h)
        {
            return 0;
        }

        /// <summary>
        /// Runs on every show or hide of the frame, not just the first show, so both branches can
        /// repeat.
        /// </summary>
        public int OnShow(int fShow)
        {
            IPVcPrjOrgService projectOrganizerService = GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

            if (projectOrganizerService != null)
            {
                // If the project organizer service says there is no application open but this tool window is open, 
                // this can only happen when this window is undocked and the application window is closed because 
                // undocked windows are not closed when the application window closes.  We need to close this window. 
                if (!projectOrganizerService.IsApplicationOpen())
                {
                    IVsUIShell uiShell = GetService(typeof(SVsUIShell)) as IVsUIShell;
                    if (uiShell != null)
                    {
                        IVsWindowFrame windowFrame = null;
                        // Must match the Guid attribute on this class and
                        // GuidList.guidToolWindowPersistanceString, or FindToolWindow will not
                        // find this frame.
                        Guid guid = new Guid("7185347e-46c5-4dad-99a7-e89da59a7e0c");
                        uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref guid, out windowFrame);
                        // The m_IsClosing check keeps a second close thread from starting while
                        // one is still pending.
                        if (windowFrame != null && m_IsClosing == false)
                        {
                            m_IsClosing = true;
                            // Threaded to that it does not conflict with the show routine. 
                            Thread thread = new Thread(CloseToolWindow);
                            // The thread is not joined and its failures are swallowed by
                            // CloseToolWindow.
                            thread.Start();
                        }
                    }
                }
                else
                {
                    // The application project node is not selected when the validation tool window is opened, so the properties 
                    // tool window continues to display the last properties for the selected file until the validation window is closed.  
                    // This code sets the validation tool window as the selected tool window in the visual studio shell after the 
                    // validation tool window has been diplayed to cause the properties tool window to display the application 
                    // properties instead of staying associated with the last selected file in the project.
                    IVsHierarchy hierarchy;
                    uint itemId;
                    projectOrganizerService.GetNodeHierarchy(PVcNodeHierarchy.SLN_HIERARCHY, out hierarchy, out itemId);
                    TrackNodeSelection(hierarchy, itemId);
                }
            }

            // Runs on every show, whether or not a close was started above.
            control.RefreshPrintButton();
            return 0;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return 0;
        }

        #region Window closing and command handling
        /// <summary>
        /// Runs on a worker thread started from OnShow; every exception is swallowed so a failed
        /// hide cannot bring down the process.
        /// </summary>
        private void CloseToolWindow()
        {
            try
            {
                IVsUIShell uiShell = GetService(typeof(SVsUIShell)) as IVsUIShell;
                if (uiShell != null)
                {
                    IVsWindowFrame windowFrame = null;
                    Guid guid = new Guid("7185347e-46c5-4dad-99a7-e89da59a7e0c");
                    uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref guid, out windowFrame);
                    if (windowFrame != null)
                    {
                        windowFrame.Hide();
                    }
                }
                // Cleared only when no exception was thrown; after a failure m_IsClosing stays
                // true and OnShow will not try to close again.
                m_IsClosing = false;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only Copy in the VS standard command set is handled; any other ID in that set returns
        /// NOTSUPPORTED and any other group returns UNKNOWNGROUP so the shell routes the command
        /// elsewhere.
        /// </summary>
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int rVal = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

            if (pguidCmdGroup == Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97)
            {
                switch (nCmdID)
                {
                    case (uint)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Copy:
                        {
                            control.Copy();
                            rVal = VSConstants.S_OK;
                            break;
                        }
                    default:
                        {
                            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                        }
                }
            }
            else
            {
                rVal = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            return rVal;
        }

        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            int rVal = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

            if (prgCmds == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            if (pguidCmdGroup == Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97)
            {
                // Only the first entry of prgCmds is read, even when cCmds is greater than one.
                switch (prgCmds[0].cmdID)
                {
                    case (uint)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Copy:
                        {
                            // Copy is always reported as supported, and enabled only when the
                            // control has something to copy.
                            prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                            if (control.CanCopy())
                            {
                                prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                            }
                            rVal = VSConstants.S_OK;
                            break;
                        }
                    default:
                        {
                            rVal = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                            break;
                        }
                }
            }
            else
            {
                rVal = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            return rVal;
        }
        #endregion
    }
}
