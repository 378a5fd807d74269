using System.ComponentModel;
using ZalveLia.Acf.Core.Rights;
using ZalveLia.ZalveLia5.Core.Rights;
using SELDALOR.Micro800Controller;

namespace SELDALOR.Micro800Feature
{
    /// <summary>
    /// Import embedded file functionality
    /// </summary>
    public class LaptopFromMarsFeature : Micro800Feature
    {
        private const string RmdFeatureName = "Laptop_From_Mars";
        /// <summary>
        /// Shadows the base field so this class keeps a matrix keyed by its own GUID rather than
        /// the per-instance component.
        /// </summary>
        private IAcfLocalFeatureMatrix _localFeatureMatrix;

        /// <summary>
        /// Laptop from mars
        /// </summary>
        /// <param name="featureMatrix">feature metrix</param>
        public LaptopFromMarsFeature(IAcfFeatureMatrix featureMatrix)
            : base(featureMatrix, RmdFeatureName)
        {
            // Runs during base construction and reaches the overridden LocalFeatureMatrix, which
            // uses only GlobalFeatureMatrix and its own field, so it works before this constructor
            // body.
            AddFeature(Isa5VsxFeatureDefinition.GuidIsa5VsxPkg, "Import Embedded File");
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

            // Refresh Import Embedded File feature if uploading state has changed
            if (null == e || e.PropertyName != "ConnnectedController.UploadingModeChanged")
            {
                // Any other property change leaves the current access untouched.
                return;
            }

            // Import Embedded File is shown and enabled only while an upload is in progress;
            // otherwise it is hidden entirely.
            LocalFeatureMatrix.FeaturePermissionAccess = IsUploading ? AcfFeaturePermissionAccess.Visible | AcfFeaturePermissionAccess.Enabled : AcfFeaturePermissionAccess.NoAccess;
        }

        /// <summary>
        ///  Get Uploading status from controller
        /// </summary>
        protected virtual bool IsUploading
        {
            // Virtual so the controller singleton can be replaced when the feature is exercised on
            // its own.
            get { return ConnectedController.Instance.Uploading; }
        }

        /// <summary>
        /// Get feature matrix
        /// </summary>
        protected override IAcfLocalFeatureMatrix LocalFeatureMatrix
        {
            get
            {
                if (_localFeatureMatrix == null && null != GlobalFeatureMatrix)
                {
                    _localFeatureMatrix = GlobalFeatureMatrix.GetLocalFeatureMatrix
                        (GlobalFeatureMatrix.New(Isa5VsxFeatureDefinition.FeatureImportEmbeddedFilesGuid));
                }

                return _localFeatureMatrix;
            }
        }
    }
}
