/*
 * Sets the access of a single "Online Change" entry in the local feature matrix from device
 * support, product edition and the controller's run mode download status. The constructor
 * registers the entry through the base AddFeature, and each Refresh call recomputes its access
 * without looking at sender or the event args. The result is NoAccess when the device lacks the
 * feature or the edition is not developer, Enabled only when online change is enabled and run mode
 * download is active, and Visible otherwise.
 */
using System.ComponentModel;
using ZalveLia.Acf.Core.Rights;
using SELDALOR.Micro800Controller;
using SELDALOR.RunModeDownload;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.Micro800Feature
{
    /// <summary>
    /// Run mode download feature (Enable read/write feature)
    /// </summary>
    public class RmdFeature : Micro800Feature
    {
        public const string RmdFeatureName = "Run_Mode_Download";
        private readonly IDeviceInfo _deviceInfo;

        /// <summary>
        /// Run mode download feature
        /// </summary>
        /// <param name="device">device info</param>
        /// <param name="featureMatrix">feature matrix</param>
        public RmdFeature(IDeviceInfo device, IAcfFeatureMatrix featureMatrix)
            : base(featureMatrix, RmdFeatureName)
        {
            AddFeature(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Online Change");
            _deviceInfo = device;
        }

        /// <summary>
        /// Refresh feature
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arg</param>
        public override void Refresh(object sender, PropertyChangedEventArgs e)
        {
            if (null == LocalFeatureMatrix)
            {
                return;
            }
            if (!RmdFacade.IsRmdFeatureExistingInDevice(_deviceInfo) || !RmdFacade.IsDeveloperEdition())
            {
                LocalFeatureMatrix.FeaturePermissionAccess = AcfFeaturePermissionAccess.NoAccess;
                return;
            }

            // Stays false when the shell utilities service cannot be obtained, so the entry falls
            // back to Visible rather than Enabled.
            var projectReadWrite = false;

            var svc = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (null != svc)
            {
                // Both conditions must hold: for example, online change enabled while not in run
                // mode download still gives Visible.
                projectReadWrite = ConnectedController.Instance.EnableOnlineChange && RmdFacade.GetRmdStatusQuerier().IsInRmd();
            }

            LocalFeatureMatrix.FeaturePermissionAccess = projectReadWrite
                ? AcfFeaturePermissionAccess.Enabled
                : AcfFeaturePermissionAccess.Visible;
        }
    }
}
