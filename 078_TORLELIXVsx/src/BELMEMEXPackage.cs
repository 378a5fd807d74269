namespace TORLELIX.Vsx
{
    using System;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Windows.Threading;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using SELDALOR.CatalogService;
    using TORLELIX.ModelInterface;
    using TORLELIX.ModelInterface.Comms;
    using TORLELIX.ModuleExtensionInterface;
    using TORLELIX.ServicesProvider;
    using TORLELIX.SLE.Interfaces;
    using TORLELIX.SLE.Model;
    using TORLELIX.Vsx.Nodes;
    using ZalveLia.Acf.ProjectType;

    /// <summary>
    /// The safety relay editor's package: registers the relay catalog, the relay node type of the
    /// 440C_CR30 project, the editor's services and the online commands, and shows the editor.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolWindow(typeof(SafetyEditorWindow), Style = VsDockStyle.MDI, Transient = true)]
    [AcfTreeNodeType(typeof(BELMEMEXNodeType), AcfCamProjectType = typeof(BELMEMEXLibrary))]
    [CcwCatalogService(typeof(BELMEMEXCatalogService), 300)]
    [Guid(GuidPackageString)]
    public sealed class BELMEMEXPackage : Package
    {
        public const string GuidPackageString = "3B8E0C61-5A2D-4F7B-8C1E-9D4A6B2F7E10";
        public const string GuidCommandSetString = "A4F2D9C3-1E7B-4C6A-B5D8-0F3E2A9C6B41";
        public static readonly Guid GuidCommandSet = new Guid(GuidCommandSetString);
        public const int CmdConnect = 0x0100;
        public const int CmdUpload = 0x0101;
        public const int CmdDownload = 0x0102;

        private static BELMEMEXPackage instance_;
        private readonly OnlineCommandHandlers commandHandlers_ = new OnlineCommandHandlers();

        /// <summary>
        /// The editor's own data manager, and the device data layer the host provides.
        /// </summary>
        public static void RegisterEditorServices(IServiceProvider host)
        {
            BelmemexServicesProvider services = BelmemexServicesProvider.Instance;
            services.AddService(typeof(ISLEDataManager), new SLEDataManager());
            foreach (Type hostService in new[] { typeof(IDeviceDataManager), typeof(IDeviceProfileManager), typeof(IModuleExtensionManager), typeof(IOnlineSession) })
            {
                services.AddService(hostService, host.GetService(hostService));
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            instance_ = this;
            RegisterEditorServices(this);
            BelmemexServicesProvider.Instance.AddService(typeof(Dispatcher), Dispatcher.CurrentDispatcher);

            OleMenuCommandService commands = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commands != null)
            {
                commands.AddCommand(new OleMenuCommand(commandHandlers_.OnConnect, new CommandID(GuidCommandSet, CmdConnect)));
                commands.AddCommand(new OleMenuCommand(commandHandlers_.OnUpload, new CommandID(GuidCommandSet, CmdUpload)));
                commands.AddCommand(new OleMenuCommand(commandHandlers_.OnDownload, new CommandID(GuidCommandSet, CmdDownload)));
            }
        }

        /// <summary>
        /// Shows the editor window on the active workspace; nothing outside the shell.
        /// </summary>
        internal static void ShowSafetyEditor(string caption)
        {
            if (instance_ == null)
            {
                return;
            }
            SafetyEditorWindow window = instance_.FindToolWindow(typeof(SafetyEditorWindow), 0, true) as SafetyEditorWindow;
            if (window != null)
            {
                window.ShowEditor(caption);
                ((IVsWindowFrame)window.Frame).Show();
            }
        }
    }
}
