using System;
using System.ComponentModel;
using System.Linq;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Rights;
using SELDALOR.FeatureMatrix;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.Micro800Feature
{
    /// <summary>
    /// Base class for all Micro800 features
    /// This class handle a wrapping of the IAcfLocalFeatureMatrix interface for Micro800.
    /// </summary>
    public abstract class Micro800Feature : ICcwFeature
    {
        /// <summary>
        /// A new GUID per instance, so each feature gets its own component key and its own local
        /// matrix in the base getter, whatever the field comment says.
        /// </summary>
        public readonly Guid Micro800FeatureComponent; // define as a public readonly variable to be shared amongst features since they all use the same component ID.
        private readonly IAcfFeatureMatrix _featureMatrixService;
        private IAcfGlobalFeatureMatrix _globalFeatureMatrix;
        private IAcfLocalFeatureMatrix _localFeatureMatrix;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="featureMatrix">IAcfFeatureMatrix</param>
        /// <param name="featureName">feature name</param>
        public Micro800Feature(IAcfFeatureMatrix featureMatrix, string featureName)
        {
            // Checked before any matrix is used, since every getter reaches the service through
            // this field.
            if (null == featureMatrix)
            {
                // throw an exception
                throw new ArgumentNullException("IAcfFeatureMatrix is null");
            }

            if (string.IsNullOrWhiteSpace(featureName))
            {
                // throw an exception
                throw new ArgumentException("featureName can't be null or empty");
            }

            _featureMatrixService = featureMatrix;
            FeatureName = featureName;
            Micro800FeatureComponent = Guid.NewGuid();
        }

        #region ICcwFeature

        /// <summary>
        /// Get feature name
        /// </summary>
        public string FeatureName { get; private set; }

        /// <summary>
        /// Get or set FeatureState
        /// </summary>
        /// <returns>feature state</returns>
        /// <see cref="FeatureState" />
        public FeatureState State
        {
            get
            {
                // A missing or empty local matrix reads as Disabled and not as an error, so
                // callers can query State before any feature was added.
                if (null == LocalFeatureMatrix || LocalFeatureMatrix.Count <= 0)
                {
                    return FeatureState.Disabled;
                }

                // LocalFeatureMatrix has one or more elements
                IAcfId firstLocalKey = LocalFeatureMatrix.Keys.FirstOrDefault();
                // Only the first local key is consulted; the state of a matrix holding several
                // features is taken from that one entry.
                IAcfFeaturePermission featurePermission = GlobalFeatureMatrix.New(firstLocalKey);

                return StateAccessConverter.AccessRightToState(featurePermission.AllowedPermissionAccess);
            }
            // Routed through SetState so subclasses that override it also take effect through the
            // property.
            set
            {
                SetState(value);
            }
        }

        /// <summary>
        /// Set feature state
        /// </summary>
        /// <param name="state">feature state</param>
        /// <returns>true for success</returns>
        /// <see cref="FeatureState" />
        public virtual bool SetState(FeatureState state)
        {
            AcfFeaturePermissionAccess access = StateAccessConverter.StateToAccessRight(state);
            // When there is no matrix or it is empty, nothing is written and true is still
            // returned, so the result does not report whether any access changed.
            if (null != LocalFeatureMatrix && LocalFeatureMatrix.Count > 0)
            {
                LocalFeatureMatrix.FeaturePermissionAccess = access;
            }
            return true;
        }

        #endregion

        #region ICcwFeaturePrivate

        /// <summary>
        /// This method is call by the derived class to add a feature to the local matrix
        /// </summary>
        /// <param name="featureDefinition">feature guid</param>
        /// <param name="featureId">feature ID</param>
        /// <returns>IAcfFeaturePermission</returns>
        protected IAcfFeaturePermission AddFeature(Guid featureDefinition, string featureId)
        {
            // Returns null instead of throwing on an empty id or missing matrix; constructors that
            // call this ignore the result.
            if (string.IsNullOrEmpty(featureId))
            {
                return null;
            }

            if (null == LocalFeatureMatrix)
            {
                return null;
            }

            // The inner New builds the feature id from definition and name, and the outer New
            // registers it in the local matrix.
            return LocalFeatureMatrix.New(LocalFeatureMatrix.New(featureDefinition, featureId));
        }

        #endregion

        /// <summary>
        /// Get feature matrix
        /// </summary>
        protected virtual IAcfLocalFeatureMatrix LocalFeatureMatrix
        {
            // Created once on first access and cached; stays null and is retried on each access
            // while no global matrix is available.
            get
            {
                if (_localFeatureMatrix == null && null != GlobalFeatureMatrix)
                {
                    _localFeatureMatrix = GlobalFeatureMatrix.GetLocalFeatureMatrix
                        (GlobalFeatureMatrix.New(Micro800FeatureComponent));
                }

                return _localFeatureMatrix;
            }
        }

        /// <summary>
        /// Get global feature matrix
        /// </summary>
        public virtual IAcfGlobalFeatureMatrix GlobalFeatureMatrix
        {
            // Fetched lazily from the service and cached after the first non-null result.
            get
            {
                if (_globalFeatureMatrix == null && null != _featureMatrixService)
                {
                    _globalFeatureMatrix = _featureMatrixService.GetGlobalFeatureMatrix();
                }

                return _globalFeatureMatrix;
            }
        }

        /// <summary>
        /// This method provides refresh feature
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">New value</param>
        public abstract void Refresh(object sender, PropertyChangedEventArgs e);
    }
}
