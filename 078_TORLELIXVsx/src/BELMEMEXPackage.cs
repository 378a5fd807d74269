namespace TORLELIX.Vsx
{
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using SELDALOR.CatalogService;
    using TORLELIX.ModelInterface;
    using TORLELIX.ServicesProvider;
    using TORLELIX.Vsx.Nodes;
    using ZalveLia.Acf.ProjectType;

    /// <summary>
    /// The safety relay's package: registers the relay catalog and the relay node type of the 440C_CR30 project, and
    /// hands the catalog the shell's device profiles.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [AcfTreeNodeType(typeof(BELMEMEXNodeType), AcfCamProjectType = typeof(BELMEMEXLibrary))]
    [CcwCatalogService(typeof(BELMEMEXCatalogService), 300)]
    [Guid("3B8E0C61-5A2D-4F7B-8C1E-9D4A6B2F7E10")]
    public sealed class BELMEMEXPackage : Package
    {
        protected override void Initialize()
        {
            base.Initialize();
            BelmemexServicesProvider.Instance.AddService(typeof(IDeviceProfileManager), GetService(typeof(IDeviceProfileManager)));
        }
    }
}
