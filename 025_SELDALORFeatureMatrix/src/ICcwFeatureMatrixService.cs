#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

#endregion

namespace SELDALOR.FeatureMatrix
{
    /// <summary>
    /// The ccw state.
    /// </summary>
    public enum FeatureState
    {
        /// <summary>
        /// The unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The hidden.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// The enabled.
        /// </summary>
        Enabled = 2,

        /// <summary>
        /// The disabled.
        /// </summary>
        Disabled = 3
    }

    #region Features Service Interfaces

    /// <summary>
    /// The ICcwFeature interface.
    /// </summary>
    public interface ICcwFeature
    {
        /// <summary>
        /// Gets the feature name.
        /// </summary>
        /// <value>
        /// The feature name.
        /// </value>
        string FeatureName { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        FeatureState State { get; }

        /// <summary>
        /// The refresh.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        void Refresh(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// The set state.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The set state.
        /// </returns>
        bool SetState(FeatureState state);
    }

    /// <summary>
    /// The ICcwFeature matrix service.
    /// </summary>
    [Guid("81580B77-C2C1-436F-834D-511C2EAAA029")]
    public interface ICcwFeatureMatrixService
    {
        /// <summary>
        /// The find feature.
        /// </summary>
        /// <param name="featureName">
        /// The Feature Friendly Name.
        /// </param>
        /// <returns>
        /// ICcwFeature found by FeatureName.
        /// </returns>
        ICcwFeature Find(string featureName);

        /// <summary>
        /// The get feature state.
        /// </summary>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <returns>
        /// The get state.
        /// </returns>
        FeatureState GetState(string featureName);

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
        bool SetState(string featureName, FeatureState state);

        /// <summary>
        /// The refresh.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        void Refresh(object sender, PropertyChangedEventArgs e);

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
        void Refresh(string featureName, object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// The register feature.
        /// </summary>
        /// <param name="feature">
        /// The feature.
        /// </param>
        /// <returns>
        /// The register.
        /// </returns>
        bool Register(ICcwFeature feature);
    }
    #endregion
}
