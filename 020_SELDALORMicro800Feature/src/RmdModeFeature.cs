/*
 * Sets the access of the restricted online-change edit entry so that it is fully available except
 * while a run mode download change is in progress. Each Refresh call recomputes its access and
 * ignores sender and the event args. IsRmdChangeInProcess and IsDeveloperEdition are virtual, so a
 * derived class can replace the facade queries that drive Refresh.
 */
using System.ComponentModel;
using ZalveLia.Acf.Core.Rights;
using SELDALOR.RunModeDownload;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.Micro800Feature
{
    /// <summary>
    /// Rmd restricted mode feature
    /// </summary>
    public class RmdModeFeature : Micro800Feature
    {
        private const string RmdFeatureName = "Rmd_Mode";
        private readonly IDeviceInfo _deviceInfo;

        /// <summary>
        /// Rmd restricted mode feature
        /// </summary>
        /// <param name="device">device info</param>
        /// <param name="featureMatrix">feature matrix</param>
        public RmdModeFeature(IDeviceInfo device, IAcfFeatureMatrix featureMatrix)
            : base(featureMatrix, RmdFeatureName)
        {
            AddFeature(AcfFeatureOnlineChangeRestricted.GuidAcfOnlineChangeRestricted, "OnlineChangeEditRestricted");
            _deviceInfo = device;
        }

        /// <summary>
        /// True while the run mode download status querier reports the device is in run mode
        /// download.
        /// </summary>
        protected virtual bool IsRmdChangeInProcess
        {
            get { return RmdFacade.GetRmdStatusQuerier().IsInRmd(); }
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

            // Without run mode download support or the developer edition, no restriction applies,
            // so the entry gets full access.
            if (!RmdFacade.IsRmdFeatureExistingInDevice(_deviceInfo) || !IsDeveloperEdition())
            {
                LocalFeatureMatrix.FeaturePermissionAccess = AcfFeaturePermissionAccess.Visible | AcfFeaturePermissionAccess.Enabled;
                return;
            }

            // In run mode download the entry drops to Visible only; otherwise it is Visible and
            // Enabled.
            LocalFeatureMatrix.FeaturePermissionAccess = IsRmdChangeInProcess
                ? AcfFeaturePermissionAccess.Visible
                : AcfFeaturePermissionAccess.Visible | AcfFeaturePermissionAccess.Enabled;
        }

        public virtual bool IsDeveloperEdition()
        {
            return RmdFacade.IsDeveloperEdition();
        }
    }
}
