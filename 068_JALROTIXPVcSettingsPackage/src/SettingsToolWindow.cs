namespace JALROTIX.PVcSettingsPackage
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using JALROTIX.PVcPrjOrgPackage.Interfaces;
    using JALROTIX.PVcSettingsPackage.Communication;
    using JALROTIX.PVcValidationUIPackage.Interfaces;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// The settings tool window: hosts SettingsContainerWPF (the WPF settings pages), reloads it
    /// when an application opens and locks it while a validation runs.
    /// </summary>
    [Guid(GuidList.guidSettingsToolWindowString)]
    public class SettingsToolWindow : ToolWindowPane
    {
        private SettingsContainerWPF m_SettingsControl;

        public SettingsToolWindow()
            : base(null)
        {
            this.Caption = PVcSettingsPkgStrRes.Settings;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 0;
            // Built in the constructor rather than in OnCreate so that Window never returns null,
            // whenever the shell first reads it.
            this.m_SettingsControl = new SettingsContainerWPF();
        }

        public override IWin32Window Window
        {
            get { return this.m_SettingsControl; }
        }

        protected override void OnCreate()
        {
            // The base runs first, and the services are looked up only after it has run.
            base.OnCreate();

            // Without this service the window still works, but it is not reloaded when an
            // application opens or closes.
            IPVcPrjOrgService pvcPrjOrgService = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService != null)
            {
                // The same method groups are passed to the unsubscribe calls in OnClose. Delegates
                // built from the same method and target compare equal, so those calls remove
                // exactly these handlers.
                pvcPrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationOpen, OnApplicationCreated);
                pvcPrjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationClosed, OnApplicationClosed);
            }

            IValidationUIService pvcValidationService = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (pvcValidationService != null)
            {
                // The prerequisites check counts as the start of a validation. The window stays
                // disabled until ValidationComplete arrives.
                pvcValidationService.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PrerequisitesStatusCheck, OnValidationStarted);
                pvcValidationService.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.ValidationComplete, OnValidationComplete);
            }

            // This first load covers an application that is already open when the window is
            // created.
            this.m_SettingsControl.InitializeEditor();
        }

        protected override void OnClose()
        {
            base.OnClose();

            // This must mirror OnCreate. If the service cannot be found here, the handlers stay
            // subscribed.
            IPVcPrjOrgService pvcPrjOrgService = this.GetService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (pvcPrjOrgService != null)
            {
                pvcPrjOrgService.UnsubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationOpen, OnApplicationCreated);
                pvcPrjOrgService.UnsubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationClosed, OnApplicationClosed);
            }

            IValidationUIService pvcValidationService = this.GetService(typeof(SValidationUIService)) as IValidationUIService;
            if (pvcValidationService != null)
            {
                pvcValidationService.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.PrerequisitesStatusCheck, OnValidationStarted);
                pvcValidationService.UnsubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.ValidationComplete, OnValidationComplete);
            }
        }

        private void OnApplicationCreated(object sender, EventArgs args)
        {
            this.m_SettingsControl.InitializeEditor();
        }

        private void OnApplicationClosed(object sender, EventArgs args)
        {
            // Closing an application resets the communication configuration; the editor is not
            // reloaded.
            CommsConfigWriter.ResetComms();
        }

        private void OnValidationStarted(object sender, EventArgs args)
        {
            this.m_SettingsControl.EnableWindow(false);
        }

        private void OnValidationComplete(object sender, EventArgs args)
        {
            this.m_SettingsControl.EnableWindow(true);
        }

        /// <summary>
        /// Reports a hierarchy item as the current selection so shell views follow it; a null
        /// hierarchy is ignored.
        /// </summary>
        public void TrackNodeSelection(IVsHierarchy hierarchy, uint itemId)
        {
            IVsTrackSelectionEx pTS = this.GetService(typeof(ITrackSelection)) as IVsTrackSelectionEx;
            if (hierarchy != null && pTS != null)
            {
                // GetComInterfaceForObject adds a COM reference, which the finally block releases
                // even when OnSelectChangeEx throws.
                IntPtr ppHier = Marshal.GetComInterfaceForObject(hierarchy, typeof(IVsHierarchy));
                try
                {
                    // Passes no selection container, and SELCONTAINER_DONTCHANGE keeps the current
                    // container.
                    pTS.OnSelectChangeEx(ppHier, itemId, null, VSConstants.SELCONTAINER_DONTCHANGE);
                }
                finally
                {
                    Marshal.Release(ppHier);
                }
            }
        }
    }
}
