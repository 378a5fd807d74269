using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.Properties;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
	public class ControllerFeatureManager
	{
        #region ControllerFeatureManager Creation

        /// <summary>
        /// Volatile so the double-checked read below cannot see a reference to a partly constructed
        /// manager.
        /// </summary>
        private static volatile ControllerFeatureManager instance;
        private static Object syncRoot = new Object();

        public static ControllerFeatureManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again under the lock because another thread may have built the
                        // instance while this one waited.
                        if (instance == null)
                            instance = new ControllerFeatureManager();
                    }
                }
                return instance;
            }
        }

		private ControllerFeatureManager()
		{
            // Parsing runs inside the lock held by the getter, so malformed resource XML throws
            // from Instance and leaves instance null for the next caller to retry.
            LoadFeatureConfigurationFromXML(XElement.Parse(Resource.FeatureConf));
		}

        #endregion

        #region Member Data

        /// <summary>
        /// Contains a list of all the features.
        /// key is the featureID, value is the feature
        /// </summary>
        private Dictionary<String, ControllerFeature> features = new Dictionary<string, ControllerFeature>();

        /// <summary>
        /// Contains controller featureGroups of the same controller type
        /// key is the featureGroupName, value is the list of features
        /// </summary>
        private Dictionary<String, List<ControllerFeature>> featureGroups = new Dictionary<string, List<ControllerFeature>>();

        /// <summary>
        /// Contains a list of feature which support major revision
        /// key is the featureGroupName, value is the list of features
        /// </summary>
        private Dictionary<String, List<ControllerFeature>> featureUpgradingGroups = new Dictionary<string, List<ControllerFeature>>();

        /// <summary>
        /// Contains targets
        /// key is the target unique key, value is the list of features
        /// </summary>
        private Dictionary<String, List<ControllerFeature>> targets = new Dictionary<string, List<ControllerFeature>>();

        /// <summary>
        /// Contains the list of UPModuleFeatures
        /// key is the UPModuleFeatures ID, value is the UPModuleFeatures
        /// </summary>
        private Dictionary<string, ControllerFeature> UPModuleFeatures = new Dictionary<string, ControllerFeature>();

        /// <summary>
        /// Contains the list of TargetGroups which group some contorller of sample features.
        /// key is the TargetGroups ID, value is the Target which contain target.UniqueKey 
        /// </summary>
        private Dictionary<string, List<string>> TargetGroups = new Dictionary<string, List<string>>();

		#endregion

		#region Member Methods

		/// <summary>
		/// This method retrieves the feature with the given id
		/// </summary>
		/// <param name="featureId">Id of the feature</param>
		/// <returns>returns controller feature object which was defined in xml</returns>
		public ControllerFeature GetFeature(String featureId)
		{
			lock (syncRoot)
			{
				// Throws KeyNotFoundException for an unknown id. Use GetUPModuleFeature for a
				// null-returning lookup of UP module features.
				return features[featureId];
			}
		}

		/// <summary>
		/// This method gets a collection of features that belong to the given groupname
		/// </summary>
		/// <param name="GroupName"></param>
		/// <returns>IEnumerable<ControllerFeature></returns>
		public IEnumerable<ControllerFeature> GetGroupFeatures(String GroupName)
		{
			lock (syncRoot)
			{
				// Returns the stored list itself, so a caller that casts and mutates it changes
				// the catalogue for everyone.
				return featureGroups[GroupName];
			}
		}

        /// <summary>
        /// This method retrieves the list of target unique keys in a targetGroup
        /// </summary>
        /// <param name="TargetGroupName"></param>
        /// <returns></returns>
        public IEnumerable<string> GetTargetGroupTargets(string TargetGroupName)
        {
            lock (syncRoot)
            {
                return TargetGroups[TargetGroupName];
            }
        }
		
		/// <summary>
		/// This method returns a collection of controller features
		/// </summary>
		/// <param name="targetKey">Unique key of SuperTDB</param>
		/// <returns>returns collection of features of the controller</returns>
		public IEnumerable<ControllerFeature> GetControllerFeatures(string targetKey)
		{
			lock (syncRoot)
			{
				return targets[targetKey];
			}
		}

		/// <summary>
		/// This method retrieves features which are common between source controller and destination controller.
		/// </summary>
		/// <param name="sourceKey">Unique key of SuperTDB</param>
		/// <param name="destKey">Unique key of SuperTDB</param>
		/// <returns>returns collection of features which are common between source features and destination features</returns>
		public IEnumerable<ControllerFeature> GetCommonFeatures(string sourceKey, string destKey)
		{
			IEnumerable<ControllerFeature> common;
			List<ControllerFeature> sourceFeatures;
			List<ControllerFeature> destFeatures;

			lock (syncRoot)
			{
				sourceFeatures = targets[sourceKey];
				destFeatures = targets[destKey];

				// Intersect is deferred and runs after the lock is released. This holds because
				// the lists are only filled during construction.
				common = sourceFeatures.Intersect(destFeatures);
			}
			return common;
		}

		/// <summary>
		/// This method retrieves the added features when updgaring the firmware from source controller to destination controller.
		/// </summary>
		/// <param name="sourceKey">Unique key of SuperTDB</param>
		/// <param name="destKey">Unique key of SuperTDB</param>
		/// <returns>returns collection of new features existed on destination controller</returns>
		public IEnumerable<ControllerFeature> GetAddedFeatures(string sourceKey, string destKey)
		{
			IEnumerable<ControllerFeature> added;
			List<ControllerFeature> sourceFeatures;
			List<ControllerFeature> destFeatures;
			List<ControllerFeature> upgradingFeatures = new List<ControllerFeature>();

			lock (syncRoot)
			{
				sourceFeatures = targets[sourceKey];
				destFeatures = targets[destKey];

				// GetUpgradingFeatures re-enters syncRoot on the same thread, which Monitor
				// allows.
				foreach (ControllerFeature feature in GetUpgradingFeatures(sourceKey, destKey))
				{
					upgradingFeatures.Add(feature.GetLatestVersion());
				}

				// Newer versions that replace a source feature count as upgrades, not additions.
				// Example: source {A1, B}, dest {A2, C} with A1 upgrading to A2 gives added {C}.
				added = destFeatures.Except(sourceFeatures).Except(upgradingFeatures);
			}
			return added;
		}

		/// <summary>
		/// This method retrieves the removed features when updgaring the firmware from source controller to destination controller.
		/// </summary>
		/// <param name="sourceKey">Unique key of SuperTDB</param>
		/// <param name="destKey">Unique key of SuperTDB</param>
		/// <returns>returns collection of features removed from destination controller </returns>
		public IEnumerable<ControllerFeature> GetRemovedFeatures(string sourceKey, string destKey)
		{
			IEnumerable<ControllerFeature> removed;
			List<ControllerFeature> sourceFeatures;
			List<ControllerFeature> destFeatures;

			lock (syncRoot)
			{
				sourceFeatures = targets[sourceKey];
				destFeatures = targets[destKey];

				// With the example above, removed is {B}, since A1 is reported as upgrading rather
				// than removed.
				removed = sourceFeatures.Except(destFeatures).Except(GetUpgradingFeatures(sourceKey, destKey));
			}
			return removed;
		}

		/// <summary>
		/// This method retrieves the upgrading features when updgaring the firmware from source controller to destination controller.
		/// </summary>
		/// <param name="sourceKey">Unique key of SuperTDB</param>
		/// <param name="destKey">Unique key of SuperTDB</param>
		/// <returns>returns collection of features which have different major version but still doing the same job </returns>
		public IEnumerable<ControllerFeature> GetUpgradingFeatures(string sourceKey, string destKey)
		{
			List<ControllerFeature> sourceFeatures;
			List<ControllerFeature> destFeatures;
			List<ControllerFeature> upgrading = new List<ControllerFeature>();
			IEnumerable<ControllerFeature> nonCommon;   // temporary for storing exclusive values
			ControllerFeature feature;

			lock (syncRoot)
			{
				sourceFeatures = targets[sourceKey];
				destFeatures = targets[destKey];

				// retrieve features not exists in destination controller
				nonCommon = sourceFeatures.Except(destFeatures);
				// Only features missing from the destination are checked, so a feature present on
				// both sides is never reported as upgrading.
				foreach (ControllerFeature sourceFeature in nonCommon)
				{
					// if upgradeable and the feature is not the latest version
					// retrieve latest feature
					// check existance in destination controller
					if (sourceFeature != null && sourceFeature.IsUpgradeable() && !sourceFeature.IsLatestVersion())
					{
						feature = sourceFeature.GetLatestVersion();
						// The source feature, not its latest version, is returned. An intermediate
						// version on the destination does not count, because only the latest
						// version is checked.
						if (destFeatures.Contains(feature))
						{
							upgrading.Add(sourceFeature);
						}
					}
				}

			}
			return upgrading;
		}

		/// <summary>
		/// This method retrieves the UP module feature with the given id
		/// </summary>
		/// <param name="featureId">Id of the feature</param>
		/// <returns>returns the UP module feature, or null if it is not defined</returns>
		public ControllerFeature GetUPModuleFeature(string featureId)
		{
			ControllerFeature feature = null;
			lock (syncRoot)
			{
				UPModuleFeatures.TryGetValue(featureId, out feature);
			}
			return feature;
		}

		/// <summary>
		/// This method checks whether the controller supports the specified feature.
		/// </summary>
		/// <param name="featureID"></param>
		/// <returns>returns true if the controller supports the feature</returns>
        public bool IsFeatureSupported(string featureID)
        {
            // Uses the product key of the SuperTDB singleton. An unknown key throws from
            // GetControllerFeatures instead of returning false.
            return IsFeatureSupported(featureID, SuperTDB.Instance.ProductID.UniqueKey);
        }

		/// <summary>
		/// This method checks whether the controller supports the specified feature.
		/// </summary>
		/// <param name="featureID"></param>
		/// <param name="uniqueKey">The unique key of device</param>
		/// <returns>returns true if the controller supports the feature</returns>
        public bool IsFeatureSupported(string featureID, string uniqueKey)
        {
            IEnumerable<ControllerFeature> features;
            features = GetControllerFeatures(uniqueKey);
            // Matches on Id, so equal ids count as supported even for different feature instances.
            if (features.FirstOrDefault(x => x.Id == featureID) == null)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// This method checks whether the controller supports the specified feature and can be updated to newer one.
		/// </summary>
		/// <param name="feature"></param>
		/// <returns>returns true if the controller supports the feature and can be updated to newer one</returns>
        public bool IsFeatureUpgradeable(ControllerFeature feature)
		{
			lock (syncRoot)
			{
				foreach (List < ControllerFeature> upgradingFeature in featureUpgradingGroups.Values)
				{
					if (upgradingFeature.Contains(feature))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This method checks whether the controller supports the specified feature and is newest
		/// </summary>
		/// <param name="feature"></param>
		/// <returns>returns true if the controller supports the feature and is the newest</returns>
        public bool IsFeatureLatestVersion(ControllerFeature feature)
		{
			lock (syncRoot)
			{
				foreach (List<ControllerFeature> upgradingFeature in featureUpgradingGroups.Values)
				{
					// The last entry of each upgrading group, in XML order, is taken as the
					// newest. An empty group would throw here.
					if (feature.Equals(upgradingFeature.Last()))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This method retrieves latest version of specified feature.
		/// </summary>
		/// <param name="feature"></param>
		/// <returns>returns latest version of feature</returns>
		public ControllerFeature GetLatestVersion(ControllerFeature feature)
		{
			lock (syncRoot)
			{
				foreach (List<ControllerFeature> upgradingFeature in featureUpgradingGroups.Values)
				{
					if (upgradingFeature.Contains(feature))
					{
						return upgradingFeature.Last();
					}
				}
			}
			// A feature that is in no upgrading group is its own latest version.
			return feature;
		}
        #endregion

		#region Feature clusters loading

        /// <summary>
        /// Order matters. Features must exist before the groups that look them up by id, and groups
        /// must exist before the targets that union them.
        /// </summary>
        private void LoadFeatureConfigurationFromXML(XElement xEl)
        {
            // load 'FeatureDefinition' features
            this.features = LoadFeatureDefinitions(xEl, "FeatureDefinition");

            if (this.features.Count > 0)
            {
                // load featuregroups and ffeatureupgradinggroups
                LoadFeatureGroups(xEl);
                LoadFeatureUpgradingGroups(xEl);

                if (this.featureGroups.Count > 0)
                {
                    // targets are loaded based to featureGroups
                    LoadTargetConfiguration(xEl);
                }
            }

            // load the targetgrops
            LoadTargetGroups(xEl);

            // load UPModuleFeatures
            this.UPModuleFeatures = LoadFeatureDefinitions(xEl, "UPModuleFeatures");
        }

        /// <summary>
        /// This method loads the feature definition group/
        ///</ summary>
        ///<param name="xEl">XElement object</param>
        ///<param name="featureCategory">feature section name</param>
        ///<returns> returns defined [featureCategory] setion's features</returns>
        
        private Dictionary<String, ControllerFeature> LoadFeatureDefinitions(XElement xEl,
            string featureCategory)
        {

            Dictionary<String, ControllerFeature> groupMembers = new Dictionary<String, ControllerFeature>();

            IEnumerable<XElement> defines = xEl.Elements(featureCategory);

            // Elements() never returns null, so only the Count check has an effect. It enumerates
            // once more.
            if (defines != null && defines.Count() > 0)
            {
                foreach (XElement element in defines.Elements("Feature"))
                {
                    // Id, ConverterId and Configurable are required. A missing attribute throws
                    // NullReferenceException, and a duplicate Id throws on Add.
                    String strId = element.Attribute("Id").Value;
                    String strConverterId = element.Attribute("ConverterId").Value;
                    Boolean isConfigurable = Boolean.Parse(element.Attribute("Configurable").Value);

                    List<Guid> objectGuids = new List<Guid>();
                    foreach (XElement obj in element.Elements("CIPObjects").Elements("CIPObject"))
                    {
                        Guid objGuid = new Guid(obj.Attribute("Guid").Value);
                        objectGuids.Add(objGuid);
                    }

                    List<String> targetIDs = new List<string>();
                    foreach (XElement elem in element.Elements("TargetsSupported").Elements("TargetGroup"))
                    {
                        // Union drops keys that appear in more than one target group.
                        targetIDs = targetIDs.Union(GetTargetGroupTargets(elem.Attribute("Name").Value)).ToList();
                    }

                    ControllerFeature feature = new ControllerFeature(strId, strConverterId, isConfigurable, objectGuids, targetIDs);
                    groupMembers.Add(strId, feature);
                }
            }

            return groupMembers;
        }

        /// <summary>
        /// This method loads the feature group
        ///</ summary>
        ///<param name="xEl">XElement object</param>
        private void LoadFeatureGroups( XElement xEl )
		{
            IEnumerable<XElement> featureGroups = xEl.Elements("FeatureGroups");

            if (featureGroups != null && featureGroups.Count() > 0)
            {
                foreach (XElement featuregroup in featureGroups.Elements("FeatureGroup"))
                {
                    String name = featuregroup.Attribute("Name").Value;
                    List<ControllerFeature> list = LoadFeatureList(featuregroup);
                    // Duplicate group names throw ArgumentException, and so does an unknown
                    // feature id inside a group.
                    this.featureGroups.Add(name, list);
                }
            }
		}
		/// <summary>
		/// This method loads the feature updgrading groups
		///</ summary>
		///<param name="xEl">XElement object</param>
		private void LoadFeatureUpgradingGroups( XElement xEl )
		{
            IEnumerable<XElement> featureUpgradingGroups = xEl.Elements("FeatureUpgradingGroups");

            if (featureUpgradingGroups != null && featureUpgradingGroups.Count() > 0)
			{
                foreach (XElement featuregroup in featureUpgradingGroups.Elements("FeatureUpgradingGroup"))
				{
                    String name = featuregroup.Attribute("Name").Value;
					List<ControllerFeature> list = LoadFeatureList( featuregroup );
                    this.featureUpgradingGroups.Add(name, list);
				}
			}
		}

        /// <summary>
		/// This method loads the target configuration group
		///</ summary>
		///<param name="xEl">XElement object</param>
		private void LoadTargetConfiguration( XElement xEl )
		{
            IEnumerable<XElement> targets = xEl.Elements("Targets");

            if (targets != null && targets.Count() > 0)
			{
                foreach (XElement target in targets.Elements("Target"))
				{
                    String name = target.Attribute("UniqueKey").Value;
					List<ControllerFeature> list = LoadTargets( target );

                    this.targets.Add(name, list);
				}
			}
		}
        /// <summary>
        /// This method loads the TargetGroups
        /// </summary>
        /// <param name="xEl">XElement object</param>
        private void LoadTargetGroups(XElement xEl)
        {
            IEnumerable<XElement> targetGroups = xEl.Elements("TargetGroups");

            if (targetGroups != null && targetGroups.Count() > 0)
            {
                foreach (XElement group in targetGroups.Elements("TargetGroup"))
                {
                    String name = group.Attribute("Name").Value;

                    IEnumerable<XElement> controllers = group.Elements("Target");
                    if (controllers != null && controllers.Count() > 0)
                    {
                        List<String> list = new List<String>();
                        foreach (XElement target in controllers)
                        {
                            list.Add(target.Attribute("UniqueKey").Value);
                        }
                        TargetGroups.Add(name, list);
                    }
                }
            }
        }

		/// <summary>
		/// This method loads the targets i.e. controllers
		///</ summary>
		///<param name="xEl">XElement object</param>
		private List<ControllerFeature> LoadTargets( XElement xEl )
		{
			List<ControllerFeature> list = new List<ControllerFeature>();
            // Every target gets the "AnyController" group, which must be defined or loading
            // throws. Union removes features repeated across groups.
            list = list.Union(featureGroups["AnyController"]).ToList();

            String name;
            foreach (XElement featureGroup in xEl.Elements("FeatureGroup"))
            {
                name = featureGroup.Attribute("Name").Value;
                list = list.Union(featureGroups[name]).ToList();
            }
			return list;
		}

		/// <summary>
		/// This method loads the list of features
		///</ summary>
		///<param name="xEl">XElement object</param>
		private List<ControllerFeature> LoadFeatureList(XElement xEl)
		{
			List<ControllerFeature> list = new List<ControllerFeature>();

			String id;
            foreach (XElement feature in xEl.Elements("Feature"))
			{
                id = feature.Attribute("Id").Value;
				// Lists hold the shared instances from features, so the equality checks elsewhere
				// compare the same objects.
				list.Add(this.features[id]);
			}
			return list;
		}
		#endregion

	}

}
