/*
 * Provides the Visual Studio tool window pane for screen settings; its content is the Windows
 * Forms container built in the constructor. OnCreate subscribes to project organizer open and
 * close events and to validation start and complete events, then loads the editor, and OnClose
 * unsubscribes the same four. Opening an application reloads the editor, closing one resets
 * communications, and validation disables the content until it completes. When the frame is shown
 * while no application is open, OnShow hides it again from a separate thread, and m_IsClosing
 * keeps a second close thread from starting while one is pending.
 */
using System;

namespace JALROTIX.PVcSettingsPackage
{
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using System.Threading;

    using JALROTIX.CommonLibrary.Runtime.SettingsManager;
    using JALROTIX.PVcPrjOrgPackage.Interfaces;
    using JALROTIX.PVcSettingsPackage.Communication;
    using JALROTIX.PVcValidationUIPackage.Interfaces;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.OLE.Interop;

    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    /// 
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    /// 
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [Guid("8899D693-7F1E-431B-89F5-5A84F0837A99")]
    public class ScreenSettingsToolWindow : ToolWindowPane, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrameNotify3
    {
        #region Paramteres
        /// <summary>
        /// Created once in the constructor and returned by Window, so the pane shows this one
        /// control instance.
        /// </summary>
        private ScreenSettingsContainerWPF ScreenSettingControl;

        /// <summary>
        /// True from the moment OnShow starts a close thread until CloseToolWindow reaches its end,
        /// which stops OnShow from starting another thread in between.
        /// </summary>
        private bool m_IsClosing = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Standard constructor for the tool window.
        /// </summary>
        public ScreenSettingsToolWindow()
            : base(null)
        {
            // Set the window title reading it from the resources.
            this.Caption = PVcSettingsPkgStrRes.ScreenSettings;
            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;

            this.ScreenSettingControl = new ScreenSettingsContainerWPF();
        }

        #endregion

        #region Startup

        /// <summary>
        /// The shell hosts whatever this property returns, here the container control.
        /// </summary>
        public override IWin32Window Window
        {
            get
            {
                return this.ScreenSettingControl;
            }
        }

        /// <summary>
        /// Each service lookup may return null, and then its subscriptions are skipped, but the
        /// editor is still initialized at the end.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            /// ======> Get the Project Organizer events.


            EventHandler<System.EventArgs> appOpeningHandler = new EventHandler<EventArgs>(OnApplicationCreated);
            EventHandler<EventArgs> appClosedHandler = new EventHandler<EventArgs>(OnApplicationClosed);

            /// ======> Subscribe to Application open and close using Project Organizer events
            IPVcPrjOrgService pvcPrjOrgService = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService != null)
            {
                pvcPrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationOpen, appOpeningHandler);
                pvcPrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationClosed, appClosedHandler);
                // The caption is set again only in the System shell environment, to the same
                // resource string the constructor used.
                if (pvcPrjOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.System)
                {
                    this.Caption = PVcSettingsPkgStrRes.ScreenSettings;
                }
            }

            /// ======> Validation
            IValidationUIService pvcValidationService = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (pvcValidationService != null)
            {
                EventHandler<System.EventArgs> validationStartHandler = new EventHandler<EventArgs>(this.OnValidationStarted);
                pvcValidationService.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PrerequisitesStatusCheck, validationStartHandler);
                EventHandler<System.EventArgs> validationDoneHandler = new EventHandler<EventArgs>(this.OnValidationComplete);
                pvcValidationService.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.ValidationComplete, validationDoneHandler);
            }

            // Loads the editor once at creation; later reloads come from OnApplicationCreated each
            // time an application opens.
            this.InitializeEditor();
        }

        protected override void OnClose()
        {
            base.OnClose();

            // New delegates are built for unsubscribing. .NET delegates for the same method on the
            // same instance compare equal, so they match the ones passed in OnCreate if the
            // service removes handlers by equality.
            EventHandler<System.EventArgs> appOpeningHandler = new EventHandler<EventArgs>(OnApplicationCreated);
            EventHandler<EventArgs> appClosedHandler = new EventHandler<EventArgs>(OnApplicationClosed);

            /// ======> Un-Subscribe to Application open and close using Project Organizer events
            IPVcPrjOrgService pvcPrjOrgService = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService != null)
            {
                pvcPrjOrgService.UnsubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationOpen, appOpeningHandler);
                pvcPrjOrgService.UnsubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationClosed, appClosedHandler);
            }

            IValidationUIService pvcValidationService = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (pvcValidationService != null)
            {
                EventHandler<System.EventArgs> validationStartHandler = new EventHandler<EventArgs>(this.OnValidationStarted);
                pvcValidationService.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PrerequisitesStatusCheck, validationStartHandler);
                EventHandler<System.EventArgs> validationDoneHandler = new EventHandler<EventArgs>(this.OnValidationComplete);
                pvcValidationService.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.ValidationComplete, validationDoneHandler);
            }
        }

        /// <summary>
        /// Validation start and end turn the content off and on; EnableWindow moves the change to
        /// the UI thread if the event arrives on another one.
        /// </summary>
        private void OnValidationStarted(object sender, System.EventArgs args)
        {
            ScreenSettingControl.EnableWindow(false);
        }

        private void OnValidationComplete(object sender, System.EventArgs args)
        {
            ScreenSettingControl.EnableWindow(true);
        }

        private void OnApplicationCreated(object sender, EventArgs args)
        {
            this.InitializeEditor();
        }

        /// <summary>
        /// Closing an application does not reload the editor; it only resets communications through
        /// CommsConfigWriter.
        /// </summary>
        private void OnApplicationClosed(object sender, EventArgs args)
        {
            CommsConfigWriter.ResetComms();
        }

        private void InitializeEditor()
        {
            this.ScreenSettingControl.InitializeEditor();
        }

        #endregion

        #region IVsWindowFrameNotify3 Members

        /// <summary>
        /// Apart from OnShow, the IVsWindowFrameNotify3 callbacks only answer S_OK and take no
        /// action.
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
        /// Runs for any fShow value. When no application is open, it looks up this pane's own frame
        /// and, if it is found and no close is pending, hides it on a new thread instead of inside
        /// this notification. Repeated notifications then do not start more threads while
        /// m_IsClosing is set.
        /// </summary>
        public int OnShow(int fShow)
        {
            IPVcPrjOrgService pvcPrjOrgService = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService != null)
            {
                if (pvcPrjOrgService.IsApplicationOpen() == false)
                {
                    IVsUIShell shell = this.GetService(typeof(SVsUIShell)) as IVsUIShell;
                    if (shell != null)
                    {
                        IVsWindowFrame f = null;
                        // This GUID is the same one as the Guid attribute on this class, so the
                        // lookup finds this tool window's own frame.
                        Guid persistence = new Guid("8899D693-7F1E-431B-89F5-5A84F0837A99");
                        shell.FindToolWindow(0x01000000, ref persistence, out f);
                        if (f != null)
                        {
                            if (m_IsClosing == false)
                            {
                                m_IsClosing = true;
                                Thread thread = new Thread(new ThreadStart(CloseToolWindow));
                                thread.Start();
                            }
                        }
                    }
                }
            }
            // S_OK is returned whether or not a hide was scheduled.
            return VSConstants.S_OK;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Runs on the thread started by OnShow. It looks the frame up again and hides it rather
        /// than closing it, then clears m_IsClosing so a later OnShow can schedule another hide.
        /// Any exception is swallowed.
        /// </summary>
        private void CloseToolWindow()
        {
            try
            {
                IVsUIShell shell = this.GetService(typeof(SVsUIShell)) as IVsUIShell;
                if (shell != null)
                {
                    IVsWindowFrame f = null;
                    Guid persistence = new Guid("8899D693-7F1E-431B-89F5-5A84F0837A99");
                    shell.FindToolWindow(0x01000000, ref persistence, out f);
                    if (f != null)
                    {
                        f.Hide();
                    }
                }

                m_IsClosing = false;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reports the given hierarchy item to the shell's selection tracker without changing the
        /// selection container. A null hierarchy or a missing tracking service does nothing.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            if (hierarchy != null)
            {
                // Get track selection service
                IVsTrackSelectionEx pTS = this.GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;

                if (pTS != null)
                {
                    //  Get the IUnknown of the hierarchy
                    IntPtr ppHier = IntPtr.Zero;

                    try
                    {
                        // GetComInterfaceForObject returns a COM pointer with a reference added.
                        // That reference is owned here and must be released.
                        ppHier = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                        //  Notify the UI that we are selecting  this hierarchy to update UI
                        pTS.OnSelectChangeEx(ppHier, itemId, null, VSConstants.SELCONTAINER_DONTCHANGE);
                    }
                    finally
                    {
                        // Releasing in finally returns the added reference even when
                        // OnSelectChangeEx throws, and it is skipped if the pointer was never
                        // obtained.
                        if (ppHier != IntPtr.Zero)
                        {
                            Marshal.Release(ppHier);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
