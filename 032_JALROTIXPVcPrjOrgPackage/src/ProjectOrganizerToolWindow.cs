namespace JALROTIX.PVcPrjOrgPackage
{
    using System;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    using JALROTIX.PVcValidationUIPackage.Interfaces;


    /// <summary>
    /// This class implements the VS pane for the Pulsar C# project organizer.
    /// </summary>
    [Guid("2250d6a8-a25a-43e6-b2d3-bc501d390588")]
    public class ProjectOrganizerToolWindow : ToolWindowPane
    {
        /// <summary>
        /// The required project organizer control.
        /// </summary>
        private ProjectOrganizer m_Control = null;

        /// <summary>
        /// Flag indicating whether the tool window is closing.
        /// </summary>
        private bool m_IsClosing = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectOrganizerToolWindow"/> class.
        /// </summary>
        public ProjectOrganizerToolWindow():
            base(null)
        {
            Caption = PVcPrjOrgPkgStrRes.PVcProjectOrganizerToolWindowTitle;

            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            BitmapResourceID = 301;
            // Index 0 selects the first 16x16 image in the strip given by BitmapResourceID.
            BitmapIndex = 0;

            // Create an instance of the project organizer control.
            m_Control = new ProjectOrganizer(this);
        }

        /// <summary>
        /// Gets the existing project organizer window.
        /// </summary>
        /// <value>The window.</value>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                // The shell hosts whatever is returned here, so this must be the control built in
                // the constructor.
                return m_Control;
            }
        }

        /// <summary>
        /// Get the requested service.
        /// </summary>
        /// <param name="service">The required service.</param>
        /// <returns>The requested service instance.</returns>
        internal object GetVsService(Type service)
        {
            return GetService(service);
        }

        /// <summary>
        /// Called on creation of the tool window.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            // The validation service may be absent; the pane then never greys out and simply stays
            // enabled.
            IValidationUIService validationUIService = GetService(typeof(SValidationUIService)) as IValidationUIService;

            if (validationUIService != null)
            {
                // Validation start disables the organizer and completion re-enables it; both must
                // be subscribed, or the window can stay greyed out after a run.
                EventHandler<EventArgs> handler = new EventHandler<EventArgs>(OnValidationStarted);
                validationUIService.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationStarted, handler);

                EventHandler<EventArgs> handler2 = new EventHandler<EventArgs>(OnValidationComplete);
                validationUIService.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationComplete, handler2);
            }
        }

        /// <summary>
        /// Called on destruction of the tool window.
        /// </summary>
        protected override void OnClose()
        {
            // Unsubscribing here keeps the service from calling into a pane whose control is being
            // torn down.
            base.OnClose();

            IValidationUIService validationUIService = GetService(typeof(SValidationUIService)) as IValidationUIService;

            if (validationUIService != null)
            {
                // Unsubscribing works with new delegate instances only if the service compares
                // handlers by target and method, as delegate equality does; the pair must mirror
                // the subscriptions made in OnCreate.
                EventHandler<EventArgs> handler = new EventHandler<EventArgs>(OnValidationStarted);
                validationUIService.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationStarted, handler);

                EventHandler<EventArgs> handler2 = new EventHandler<EventArgs>(OnValidationComplete);
                validationUIService.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PVcValidationComplete, handler2);
            }
        }

        /// <summary>
        /// Called when updates are starting.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="args">The event arguments.</param>
        private void OnValidationStarted(object sender, EventArgs args)
        {
            m_Control.EnableWindow(false);
        }

        /// <summary>
        /// Called when updates are complete.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="args">The event arguments.</param>
        private void OnValidationComplete(object sender, EventArgs args)
        {
            m_Control.EnableWindow(true);
        }

        /// <summary>
        /// Closes the Pulsar C# project organizer.
        /// </summary>
        private void CloseToolWindow()
        {
            try
            {
                IVsUIShell service = GetService(typeof(SVsUIShell)) as IVsUIShell;

                if (service != null)
                {
                    IVsWindowFrame ppWindowFrame = null;
                    // The shell locates the pane by its persistence GUID, which matches this
                    // class's Guid attribute; changing one without the other makes the lookup
                    // miss.
                    Guid rguidPersistenceSlot = new Guid(GuidList.guidToolWindowPersistanceString);
                    // FTW_fFindFirst returns an existing frame without creating one, so a null
                    // frame means the pane was never opened.
                    service.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref rguidPersistenceSlot, out ppWindowFrame);
                    if (ppWindowFrame != null)
                    {
                        // Hiding keeps the frame and its control alive, so the pane can be shown
                        // again without being recreated.
                        ppWindowFrame.Hide();
                    }
                }

                // Reached only when no exception occurs; any exception is swallowed and the flag
                // keeps its value.
                m_IsClosing = false;
            }
            catch(Exception)
            {
            }
}
    }
}
