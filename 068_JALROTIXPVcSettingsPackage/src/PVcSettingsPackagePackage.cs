namespace JALROTIX.PVcSettingsPackage
{
    using System;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// Empty marker type used only as the service key for ISettingsService.
    /// </summary>
    [Guid("E10E44F6-5CC5-43CD-A26F-E2DD0F9770B4")]
    public interface SSettingsService
    {
    }

    /// <summary>
    /// The settings package: proffers the settings service and owns the settings and screen
    /// settings tool windows; its one command opens the settings window.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [Guid(GuidList.guidPVcSettingsPackagePkgString)]
    [ProvideService(typeof(SSettingsService))]
    [ProvideToolWindow(typeof(SettingsToolWindow), MultiInstances = false, Transient = true, Style = VsDockStyle.MDI)]
    [ProvideToolWindow(typeof(ScreenSettingsToolWindow), MultiInstances = false, Transient = true, Style = VsDockStyle.MDI)]
    public sealed class PVcSettingsPackagePackage : Package
    {
        private SettingsService m_SettingsSvc;

        /// <summary>
        /// The service is proffered (promoted) in the constructor, so other packages reach it
        /// through SSettingsService before Initialize runs.
        /// </summary>
        public PVcSettingsPackagePackage()
        {
            m_SettingsSvc = new SettingsService(this);

            IServiceContainer serviceContainer = this;
            serviceContainer.AddService(typeof(SSettingsService), new ServiceCreatorCallback(CreateService), true);
        }

        /// <summary>
        /// Adds the settings command to the shell's command service.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID menuCommandID = new CommandID(GuidList.guidPVcSettingsPackageCmdSet, (int)PkgCmdIDList.cmdidPVcSettings);
                mcs.AddCommand(new MenuCommand(OnPVcSettings, menuCommandID));
            }
        }

        private void OnPVcSettings(object sender, EventArgs e)
        {
            ((ISettingsService)m_SettingsSvc).OpenSettings();
        }

        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (typeof(SSettingsService) == serviceType)
            {
                return m_SettingsSvc;
            }
            return null;
        }
    }

    static class GuidList
    {
        public const string guidPVcSettingsPackagePkgString = "459B6F31-9424-4A97-86F5-7AC8ABB84EEA";
        public const string guidPVcSettingsPackageCmdSetString = "51E1EF5E-475C-49AF-B417-D3413F36FE57";
        /// <summary>
        /// Must match the Guid attribute on SettingsToolWindow.
        /// </summary>
        public const string guidSettingsToolWindowString = "0981DAE9-0F83-4BA4-9320-C20381E103C1";

        public static readonly Guid guidPVcSettingsPackageCmdSet = new Guid(guidPVcSettingsPackageCmdSetString);
    }
}
