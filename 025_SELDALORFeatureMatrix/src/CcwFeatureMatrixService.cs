#region Using Directives

using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using SELDALOR.EventListener;

#endregion

namespace SELDALOR.FeatureMatrix
{
    /// <summary>
    /// The ccw features service.
    /// </summary>
    public class CcwFeatureMatrixService : ICcwFeatureMatrixService
    {
        #region Fields

        /// <summary>
        /// The _features.
        /// </summary>
        private Dictionary<string, ICcwFeature> _features;

        #endregion

        #region Constructors
        /// <summary>
        /// The CCW FeatureMatrixService constructor.
        /// </summary>
        public CcwFeatureMatrixService()
        {
            // Any property change raised by the EventListener instance refreshes every registered
            // feature.
            var eventListener = EventListener.EventListener.Instance;
            eventListener.PropertyChanged += OnPropertyChanged;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the features.
        /// </summary>
        /// <value>
        /// The features.
        /// </value>
        protected IEnumerable<ICcwFeature> Features
        {
            get
            {
                // The dictionary exists only after the first Register call. Until then, callers
                // get an empty list.
                if (_features == null)
                {
                    return new List<ICcwFeature>();
                }
                
                // Returns a copy, so callers cannot change the registry through it.
                return _features.Values.ToList();
            }
        }
        #endregion

        #region CcwFeatures Service ICcwFeature Interface Members

        /// <summary>
        /// The find feature.
        /// </summary>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <returns>
        /// The find.
        /// </returns>
        public ICcwFeature Find(string featureName)
        {
            // Null means nothing has been registered yet.
            if (_features == null)
            {
                return null;
            }

            // Lookup uses the dictionary's default comparer, so names are case-sensitive. A null
            // name throws ArgumentNullException.
            if (!_features.ContainsKey(featureName))
            {
                return null;
            }

            return _features[featureName];
        }

        /// <summary>
        /// The get feature state.
        /// </summary>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <returns>
        /// The get state.
        /// </returns>
        public FeatureState GetState(string featureName)
        {
            ICcwFeature feature = Find(featureName);
            if (feature == null)
            {
                // Unknown distinguishes an unregistered name from a real state.
                return FeatureState.Unknown;
            }

            return feature.State;
        }

        /// <summary>
        /// The set feature state.
        /// </summary>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The set state.
        /// </returns>
        public bool SetState(string featureName, FeatureState state)
        {
            ICcwFeature feature = Find(featureName);
            if (feature == null)
            {
                // Returns false only for an unregistered name. Otherwise it returns whatever the
                // feature itself reports.
                return false;
            }

            return feature.SetState(state);
        }

        /// <summary>
        /// The refresh.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public void Refresh(object sender, PropertyChangedEventArgs e)
        {
            if (_features == null)
            {
                return;
            }

            // Registering a feature from inside a feature's Refresh would modify the dictionary
            // during this loop and throw InvalidOperationException.
            foreach (var feature in _features)
            {
                // Null entries are skipped rather than ending the refresh for the remaining
                // features.
                if (feature.Value != null)
                {
                    feature.Value.Refresh(sender, e);
                }
            }
        }

        /// <summary>
        /// The refresh.
        /// </summary>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public void Refresh(string featureName, object sender, PropertyChangedEventArgs e)
        {
            ICcwFeature feature = Find(featureName);
            if (feature == null)
            {
                return;
            }

            feature.Refresh(sender, e);
        }

        /// <summary>
        /// The register feature.
        /// </summary>
        /// <param name="feature">
        /// The feature.
        /// </param>
        /// <returns>
        /// The register.
        /// </returns>
        public bool Register(ICcwFeature feature)
        {
            // The first registration creates the dictionary.
            if (_features == null)
            {
                _features = new Dictionary<string, ICcwFeature>();
            }

            // Duplicate names are rejected and the first registration is kept. The feature
            // argument must not be null.
            if (_features.ContainsKey(feature.FeatureName))
            {
                return false;
            }

            _features.Add(feature.FeatureName, feature);
            return true;
        }
        #endregion

        #region OnPropertyChanged
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Logs which property changed before refreshing all features.
            Trace.WriteLine(e.PropertyName);
            Refresh(sender, e);
        }
        #endregion
    }
}
