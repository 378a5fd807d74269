using System;
using System.Collections.Generic;
using System.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Controller Feature, represents a capability of the firmware. This class is coded to represent a type of 
    /// controller feature. Instances will be created using <see cref="ControllerFeatureManager"/>.
    /// </summary>
    public class ControllerFeature : IControllerFeature, IFeatureUpgradeable, IEquatable<ControllerFeature>
    {  
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerFeature"/> class.
        /// </summary>
        /// <param name="id">The id of the controller feature.</param>
        /// <param name="featureConverterId">The controller feature converter id.</param>
        /// <param name="configurable">if set to <c>true</c> is configurable.</param>
        /// <param name="cipObjs">Set of cip guids that this feature represents.</param>
        public ControllerFeature(string id, string featureConverterId, bool configurable, List<Guid> cipObjs, List<string> targets)
        {
            // Id alone defines equality and the hash code, so two features with the same Id are
            // treated as the same feature whatever their other values.
            this.Id = id;
            this.FeatureConverterId = featureConverterId;
            this.IsConfigurable = configurable;

            // A null or empty list keeps the empty default, so CIPGuids is never null. A non-empty
            // list is stored as the caller's own list, so later changes to it by the caller show
            // through.
            if (cipObjs != null && cipObjs.Count > 0)
            {
                this.cipGuids = cipObjs;
            }

            // The same rule applies to targets: null or empty leaves an empty sequence.
            if (targets != null && targets.Count > 0)
            {
                this.targetsSupported = targets;
            }            
        }

        /// <summary>
        /// the Id of the feature, in String format.
        /// </summary>
        public String Id { get; private set; }

        /// <summary>
        /// the featureConverterId of the feature, in String format.
        /// </summary>
        public String FeatureConverterId { get; private set; }

        /// <summary>
        /// whether the feature is configurable
        /// </summary>
        public bool IsConfigurable { get; private set; }

        /// <summary>
        /// one feature can support multiple cip objects.
        /// </summary>
        private List<Guid> cipGuids = new List<Guid>();

        /// <summary>
        /// Gets the multiple cip objects must implement the feature.
        /// </summary>
        public IEnumerable<Guid> CIPGuids 
        { 
            get 
            { 
                // AsEnumerable still returns the list itself, so a caller that casts back to List
                // can change it.
                return this.cipGuids.AsEnumerable(); 
            } 
        }

        private List<String> targetsSupported = new List<String>();

        public IEnumerable<String> TargetsSupported
        {
            get
            {
                return targetsSupported.AsEnumerable();
            }
        }

        /// <summary>
        /// Determines whether the version of the controller feature is upgradeable to a higher version.
        /// Note: * If result is true, the controller featured instance is upgradeable.
        ///		  * If result is false, either the controller featured instance is already
        ///		    the latest version or it isn't upgradeable to a higher version. Use <see cref="IsLatestVersion"/> instead.
        /// </summary>
        /// <returns>
        /// True if the controller featured instance is upgradeable to a higher version,
        /// false if already the latest version or not upgradeable at all.
        /// </returns>
        public bool IsUpgradeable()
        {
            // Upgrade and version questions are delegated to the manager, which compares this
            // feature by its Id.
            return ControllerFeatureManager.Instance.IsFeatureUpgradeable(this);
        }

        /// <summary>
        /// Determines whether the version of the controller featured is latest version or not.
        /// </summary>
        /// <returns>
        /// True if the controller featured instance is latest version, false otherwise.
        /// </returns>
        public bool IsLatestVersion()
        {
            return ControllerFeatureManager.Instance.IsFeatureLatestVersion(this);
        }

        /// <summary>
        /// Gets the controller featured instance of the latest version of the feature.
        /// </summary>
        /// <returns>
        /// The controller featured instance of the latest version of the feature.
        /// </returns>
        public ControllerFeature GetLatestVersion()
        {
            return ControllerFeatureManager.Instance.GetLatestVersion(this);
        }

        /// <summary>
        /// Determines whether the specified <c>right</c> is equal to the current <see cref="ControllerFeature"/>.
        /// </summary>
        /// <param name="right">The object to compare with the current <see cref="ControllerFeature"/>.</param>
        /// <returns>
        /// True if the specified <c>right</c> is equal to the current <see cref="ControllerFeature"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object right)
        {
            if (object.ReferenceEquals(right, null))
            {
                return false;
            }

            if (object.ReferenceEquals(this, right))
            {
                return true;
            }

            // Exact type matching means a subclass instance never equals a base instance, even
            // with the same Id.
            if (this.GetType() != right.GetType())
            {
                return false;
            }

            return this.Equals(right as ControllerFeature);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Id must not be null, or hashing throws. The hash is consistent with Equals, which
            // also compares Id only.
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <c>right</c> is equal to the current <see cref="ControllerFeature"/>.
        /// </summary>
        /// <param name="right">The controller feature to compare with the current <see cref="ControllerFeature"/>.</param>
        /// <returns>
        /// True if the specified <c>right</c> is equal to the current <see cref="ControllerFeature"/>; otherwise, false.
        /// </returns>
        public bool Equals(ControllerFeature right)
        {
            // A null argument throws here rather than returning false.
            return this.Id == right.Id;
        }
    }
}
