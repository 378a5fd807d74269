/*
 * Lets a user pick a configuration code and a major and minor revision for a DSI device module,
 * and then swap the module for the matching exchange module. Each configuration maps to a sorted
 * list of versions, built from the exchanges the node reports for the device's port. The current
 * version is added to that list with a null module when no exchange offers it. Setting the module,
 * id, configuration or a revision runs a chain: available majors, then available minors, then one
 * batch of PropertyChanged events. WriteChanges uses the final selection to request a replacement
 * and displace the module.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BRIROTO.GUI.Properties.DsiProperties.ConfigRev
{
    public class DsiConfigRevViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until CurrentModulePort is first set; the CurrentModulePort getter returns null
        /// while it is unset, so a catalog refresh before then does nothing.
        /// </summary>
        private IDsiDeviceInfo m_devInfo = null;
        public bool ReloadDefaultOnModuleUpdate { get; set; }
        public bool IsConfigLevelDevice { get; private set; }
        /// <summary>
        /// The id the module had when it was loaded; the dirty flags, CurrentId and WriteChanges
        /// take brand, family and the baseline values from it.
        /// </summary>
        private DsiId m_startingId = null;

        #region Configuration
        private DsiConfigInfo m_configuation = null;
        private List<DsiConfigInfo> m_availableConfig = new List<DsiConfigInfo>();
        #endregion // Configuration

        #region Version
        private int m_majorRev;
        private int m_minorRev;

        /// <summary>
        /// The revision the user last chose, kept apart from the shown revision so a reload can
        /// restore it when the new list still holds it; -1 means no choice yet.
        /// </summary>
        private int m_desiredMajorRev = -1;
        private int m_desiredMinorRev = -1;

        private List<int> m_availableMajorRev = new List<int>();
        private List<int> m_availableMinorRev = new List<int>();
        /// <summary>
        /// Cache keyed by configuration code only, with versions in ascending order; a null module
        /// value marks a version added from the current selection rather than reported as an
        /// exchange.
        /// </summary>
        private SortedDictionary<DsiConfigInfo, SortedList<Version, IDsiExchangeModule>> m_validCfgRev = new SortedDictionary<DsiConfigInfo, SortedList<Version, IDsiExchangeModule>>();
        #endregion // Version Revision

        public DsiConfigRevViewModel()
        {
            ReloadDefaultOnModuleUpdate = true;
            // The handler re-queries exchanges whenever the catalog changes.
            ObjectCatalog.CatalogUpdated += ObjectCatalog_CatalogUpdated;
        }

        #region Module
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Module CurrentModulePort
        {
            get
            {
                return m_devInfo.IsNull() ? null : m_devInfo.Owner;
            }
            set
            {
                if (value.IsNull()) return;

                // Any old placeholder is found through the values captured before the fields are
                // overwritten.
                m_devInfo = value.Data_GetValue<IDsiDeviceInfo>();
                m_startingId = (DsiId)m_devInfo.Owner.ModuleID;

                var oldConfig = m_configuation;
                var oldVersion = new Version(m_majorRev, m_minorRev);
                
                m_configuation = new DsiConfigInfo(m_startingId.ConfigCode, m_devInfo.ConfigText);
                m_majorRev = m_startingId.Version.Major;
                m_minorRev = m_startingId.Version.Minor;

                // With ReloadDefaultOnModuleUpdate false, an earlier user choice survives the
                // reload and is reapplied if the new lists still contain it.
                if (ReloadDefaultOnModuleUpdate || m_desiredMajorRev < 0)
                {
                    m_desiredMajorRev = m_majorRev;
                    m_desiredMinorRev = m_minorRev;
                }

                bool isChanged = UpdateAvailableItems(oldConfig, oldVersion);
                
                var changes = new List<string>();
                
                if (isChanged)
                {
                    // The list is rebuilt only when the cache changed and is sorted by text with a
                    // natural comparer, so "Cfg2" comes before "Cfg10".
                    m_availableConfig = new List<DsiConfigInfo>(m_validCfgRev.Keys);
                    m_availableConfig.Sort((c1, c2) => NaturalStringComparer.InvariantInstance.Compare(c1.ConfigText, c2.ConfigText));
                    changes.Add("AvailableConfiguration");
                }

                IsConfigLevelDevice = ((IDsiNode)m_devInfo.Node).IdHasMultipleConfigCodes(value.ModuleID);
                changes.Add("IsConfigLevelDevice");

                OnConfigurationChanged(changes);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DsiId CurrentId
        {
            get
            {
                // Brand and family always come from the starting id; only version and
                // configuration code reflect the selection.
                return new DsiId(new Version(MajorRevision, MinorRevision), m_startingId.BrandCode, m_startingId.FamilyCode, Configuration.ConfigCode);
            }
            set
            {
                // The text is taken from the known configurations by code and stays empty if none
                // matches; equality ignores text, so an empty text still finds the cache entry.
                string configText = string.Empty;
                foreach (var item in m_availableConfig)
                {
                    if(item.ConfigCode == value.ConfigCode)
                    {
                        configText = item.ConfigText;
                        break;
                    }
                }
                var oldConfig = m_configuation;
                var oldVersion = new Version(m_majorRev, m_minorRev);

                m_configuation = new DsiConfigInfo(value.ConfigCode, configText);
                m_majorRev = value.Version.Major;
                m_minorRev = value.Version.Minor;

                if (ReloadDefaultOnModuleUpdate || m_desiredMajorRev < 0)
                {
                    m_desiredMajorRev = m_majorRev;
                    m_desiredMinorRev = m_minorRev;
                }

                // Unlike the CurrentModulePort setter, this path leaves AvailableConfiguration as
                // it is.
                UpdateAvailableItems(oldConfig, oldVersion);
                OnConfigurationChanged(new List<string>());
            }
        }

        void ObjectCatalog_CatalogUpdated(object sender, EventArgs e)
        {
            TryRefreshItems();
        }

        private void TryRefreshItems()
        {
            // Emptying the cache makes UpdateAvailableItems query the exchanges again, and
            // assigning the property to itself replays the setter with the current module.
            m_validCfgRev.Clear();
            CurrentModulePort = CurrentModulePort;
        }

        //try to update available configuration and revisions based upon the current configuration
        private bool UpdateAvailableItems(DsiConfigInfo oldConfigCode, Version oldVersion)
        {
            bool valuesChanged = false;
            SortedList<Version, IDsiExchangeModule> sortedValues = null;
            IDsiExchangeModule module = null;
            // Only a version whose module is null, meaning it was added from the previous
            // selection, is removed; real exchange entries stay. For example, old config A at 2.3
            // with a null module loses 2.3, and A is dropped if nothing else remains.
            if(oldConfigCode.IsNotNull() && m_validCfgRev.TryGetValue(oldConfigCode, out sortedValues) && sortedValues.TryGetValue(oldVersion, out module) && module.IsNull())
            {
                //this was manually added
                valuesChanged = true;
                sortedValues.Remove(oldVersion);
                if(sortedValues.Count == 0)
                {
                    // Removing emptied configurations keeps the rule that every cached
                    // configuration has at least one version, which the last-item picks in the
                    // On...Changed methods depend on.
                    m_validCfgRev.Remove(oldConfigCode);
                }
            }
            //grab exchanges and build our list
            if (m_validCfgRev.Count == 0)
            {
                // The node is queried only when the cache is empty: on first load or after a
                // catalog refresh. If the query fails, the cache holds only the placeholder added
                // below.
                ResponseMessage<List<IDsiExchangeModule>> response = ((IDsiNode)m_devInfo.Node).ModuleManagement.GetModuleExchanges(m_devInfo.Port);
                if (response.ResultInfo.IsSuccess)
                {
                    m_availableConfig = new List<DsiConfigInfo>();
                    DsiConfigInfo tmpConfigInfo;

                    //update available combos
                    foreach (var module_ in response.ResponseData)
                    {
                        // The exchange name becomes the configuration text. Keys compare by code,
                        // so when several exchanges share a code, the name of the first one
                        // becomes the key text.
                        tmpConfigInfo = new DsiConfigInfo(module_.DeviceId.ConfigCode, module_.Name);
                        if(!m_validCfgRev.TryGetValue(tmpConfigInfo, out sortedValues))
                        {
                            sortedValues = new SortedList<Version,IDsiExchangeModule>();
                            m_validCfgRev.Add(tmpConfigInfo, sortedValues);
                        }
                        // Each code and version pair must occur once in the response, since
                        // SortedList.Add rejects a duplicate key.
                        sortedValues.Add(module_.DeviceId.Version, module_);
                    }
                    valuesChanged = true;
                }
            }
            //add current values to the avaialble
            if(!m_validCfgRev.TryGetValue(m_configuation, out sortedValues))
            {
                sortedValues = new SortedList<Version,IDsiExchangeModule>();
                m_validCfgRev.Add(m_configuation, sortedValues);
                valuesChanged = true;
            }
            if(!sortedValues.ContainsKey(new Version(m_majorRev, m_minorRev)))
            {
                // The null module marks this as a placeholder, so the next update can remove it.
                sortedValues.Add(new Version(m_majorRev, m_minorRev), null);
                valuesChanged = true;
            }

            return valuesChanged;
        }
        #endregion

        #region Data
        public bool IsDirty
        {
            get
            {
                return (m_startingId.ConfigCode != m_configuation.ConfigCode
                    || m_startingId.Version.Major != m_majorRev
                    || m_startingId.Version.Minor != m_minorRev);
            }
        }
        public bool IsRatingDirty
        {
            get
            {
                // Compares codes only, so a change of configuration text alone does not count.
                return m_startingId.ConfigCode != Configuration.ConfigCode;
            }
        }
        public bool IsRevisionDirty
        {
            get
            {
                return m_startingId.Version.Major != m_majorRev
                    || m_startingId.Version.Minor != m_minorRev;
            }
        }

        public DsiConfigInfo Configuration
        {
            get
            {
                return m_configuation;
            }
            set
            {
                // A non-null value must be a key of the cache, such as an item of
                // AvailableConfiguration, or the lookup in OnConfigurationChanged fails.
                if (value.IsNull()) return;

                m_configuation = value;
                OnConfigurationChanged(new List<string>());
            }
        }

        public List<DsiConfigInfo> AvailableConfiguration
        {
            get
            {
                return m_availableConfig;
            }
        }

        public int MajorRevision
        {
            get
            {
                return m_majorRev;
            }
            set
            {
                // Values outside the current list are ignored.
                if (!AvailableMajorRev.Contains(value)) return;
                
                m_majorRev = value;
                m_desiredMajorRev = value;
                // Clearing the desired minor makes OnMajorRevChanged pick the highest minor of the
                // new major, because -1 is never found.
                m_desiredMinorRev = -1;
                m_minorRev = -1;
                OnMajorRevChanged(new List<string>());
            }
        }

        public List<int> AvailableMajorRev
        {
            get
            {
                return m_availableMajorRev;
            }
        }

        public int MinorRevision
        {
            get
            {
                return m_minorRev;
            }
            set
            {
                if (!AvailableMinorRev.Contains(value)) return;
                
                m_minorRev = value;
                m_desiredMinorRev = value;
                OnMinorRevChanged(new List<string>());
            }
        }

        public List<int> AvailableMinorRev
        {
            get
            {
                return m_availableMinorRev;
            }
        }
        #endregion // Data

        #region dependent updates
        //configuration changed update major/minor revision
        private void OnConfigurationChanged(List<string> changes)
        {
            m_availableMajorRev = new List<int>();
            // Versions are sorted, so equal majors are next to each other and majors ascend. Keys
            // 1.0, 1.2, 2.1 give [1, 2], which keeps the BinarySearch below valid.
            var revisions = m_validCfgRev[m_configuation];
            int major = -1;
            foreach(var kvp in revisions)
            {
                if(major != kvp.Key.Major)
                {
                    m_availableMajorRev.Add(kvp.Key.Major);
                    major = kvp.Key.Major;
                }
            }
            //restore desired
            if (m_availableMajorRev.BinarySearch(m_desiredMajorRev) < 0)
            {
                // If the desired major is not offered, the highest one is chosen; the list is not
                // empty because cached configurations always hold a version.
                m_majorRev = m_availableMajorRev[m_availableMajorRev.Count - 1];
            }
            else
            {
                m_majorRev = m_desiredMajorRev;
            }


            changes.Add("Configuration");
            changes.Add("AvailableMajorRev");
            OnMajorRevChanged(changes);
        }

        private void OnMajorRevChanged(List<string> changes)
        {
            m_availableMinorRev = new List<int>();
            var revisions = m_validCfgRev[m_configuation];
            // Searching for major.0 lands at or just before the first version with this major. For
            // keys 1.0, 2.1, 2.4, 3.0 and major 2, the search misses, and the complement gives
            // index 1.
            int index = revisions.Keys.BinarySearch(new Version(m_majorRev, 0));
            if(index < 0)
            {
                index = ~index;
            }
            // Steps back past entries of the same major; in the example it moves from 1 to 0,
            // where 1.0 ends the loop, and the increment restores index 1.
            while (index >= 0 && index < revisions.Count && revisions.Keys[index].Major == m_majorRev)
            {
                index--;
            }
            index++;//restore position to first item in collection for selected major
            // Collects minors while the major still matches: 1 and 4 in the example. m_majorRev
            // must be a major present in the list, or this stays empty.
            for (; index < revisions.Count && revisions.Keys[index].Major == m_majorRev; index++)
            {
                m_availableMinorRev.Add(revisions.Keys[index].Minor);
            }
            //restore desired
            if (m_availableMinorRev.BinarySearch(m_desiredMinorRev) < 0)
            {
                // Falls back to the highest minor when the desired one is missing or -1.
                m_minorRev = m_availableMinorRev[m_availableMinorRev.Count - 1];
            }
            else
            {
                m_minorRev = m_desiredMinorRev;
            }

            changes.Add("MajorRevision");
            changes.Add("AvailableMinorRev");
            OnMinorRevChanged(changes);
        }

        private void OnMinorRevChanged(List<string> changes)
        {
            changes.Add("MinorRevision");
            changes.Add("IsDirty");
            // Names gathered along the chain are raised only now, after all fields are consistent;
            // a name may be raised more than once.
            OnPropertyChanged(changes.ToArray());
        }
        #endregion // dependent updates

        #region INotifyPropertyChanged members

        private void OnPropertyChanged(params string[] properties)
        {
            PropertyChangedEventHandler temp;
            // The handler is copied under the lock so the null check and the calls use the same
            // delegate.
            lock (this)
            {
                temp = PropertyChanged;
            }

            if (temp.IsNotNull())
            {
                foreach (var item in properties)
                {
                    temp(this, new PropertyChangedEventArgs(item));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged = null;
        #endregion // INotifyPropertyChanged members

        #region Write Changes
        public ResultInfo WriteChanges(ref Module toUpdate)
        {
            var node = (IDsiNode)toUpdate.Node;
            var port = node.GetPort(toUpdate);
            // The replacement is asked for by brand and family from the starting id, with the
            // selected revision and configuration code.
            var response = node.ModuleManagement.GetModuleReplacement(port, new DsiId(new Version(m_majorRev, m_minorRev), m_startingId.BrandCode, m_startingId.FamilyCode, m_configuation.ConfigCode));
            if (!response.ResultInfo.IsSuccess)
                return response.ResultInfo;
            var retVal = node.ModuleManagement.DoDisplace(response.ResponseData);
            if (!retVal.IsSuccess)
                return retVal;

            // After the displacement, the caller's reference is swapped for the module now at the
            // same port.
            toUpdate = node.GetPort(port);

            return retVal;
        }
        #endregion // Write Changes
    }

    /// <summary>
    /// Identity, hash and order use ConfigCode only; ConfigText is only for display and sorting the
    /// list.
    /// </summary>
    public class DsiConfigInfo : IComparable, IComparable<DsiConfigInfo>
    {
        public string ConfigText { get; private set; }
        public UInt32 ConfigCode { get; private set; }

        public DsiConfigInfo(UInt32 configCode, string configText)
        {
            ConfigCode = configCode;
            ConfigText = configText;
        }

        public override string ToString()
        {
            return ConfigText;
        }

        public override int GetHashCode()
        {
            // Codes above int.MaxValue map to negative hashes; equal codes still give equal
            // hashes.
            return (int)ConfigCode;
        }

        public override bool Equals(object obj)
        {
            var compared = obj as DsiConfigInfo;
            if(compared.IsNull())
                return false;
            return ConfigCode == compared.ConfigCode;
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as DsiConfigInfo);
        }

        public int CompareTo(DsiConfigInfo other)
        {
            // A null other sorts after this instance, and a non-DsiConfigInfo passed to
            // CompareTo(object) is treated the same way.
            if (other.IsNull())
                return -1;
            return ConfigCode.CompareTo(other.ConfigCode);
        }
    }
}
