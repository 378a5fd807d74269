/*
 * Holds a selected maximum mute time as a resource string. configMap_ pairs each mute time with a
 * synchronization time exposed by SyncTime, and subclasses supply a map from mute time to type
 * number used by TypeNumber in both directions. Changing MutingTime marks the model dirty and also
 * announces SyncTime, since SyncTime is derived from it. A mute time missing from either map makes
 * the matching getter log and throw. TwoSensorTTypeMutingVM supplies type numbers 33 to 42.
 */
using TORLELIX.SLE.Globalization;
using TORLELIX.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORLELIX.SLE.ViewModel
{
    public abstract class SensorMutingVM : VMBase
    {
        /// <summary>
        /// Defaults to the 10 s maximum mute time.
        /// </summary>
        public SensorMutingVM(VMBase parent)
            : this(parent, SafetyLogicEditorVMRes.MutingMaxMuteTime10s)
        {
        }

        public SensorMutingVM(VMBase parent, string defaultMutingTime)
            : base(parent)
        {
            MutingTime = defaultMutingTime;
        }

        /// <summary>
        /// Builds a new list from the configuration map's keys on every read.
        /// </summary>
        public List<string> MutingTimesList
        {
            get
            {
                return configMap_.Keys.ToList<string>();
            }
        }

        public string MutingTime
        {
            get
            {
                return mutingTime_;
            }
            set
            {
                // Only an ordinal change updates the value and raises both notifications.
                if (!mutingTime_.EqualsOrdinal(value))
                {
                    mutingTime_ = value;
                    OnPropertyChangedAndTriggerDirty("MutingTime");
                    OnPropertyChanged("SyncTime");
                }
            }
        }

        private string mutingTime_;

        /// <summary>
        /// Looks up the synchronization time for the current mute time. Example: the 60 s mute time
        /// gives the 6 s sync time.
        /// </summary>
        public string SyncTime
        {
            get
            {
                string syncTime = string.Empty;

                if (configMap_.ContainsKey(MutingTime))
                {
                    syncTime = configMap_[MutingTime];
                }
                else
                {
                    // An unknown mute time is logged at debug level and then thrown rather than
                    // returning an empty string.
                    string message = string.Format("The Max Mute Time '{0}' is not included in the Muting configuration map", this.MutingTime);
                    Logger.Debug(message);
                    throw new Exception(message);
                }

                return syncTime;
            }
        }

        protected abstract Dictionary<string, byte> MuteTimeAndTypeNumberMap { get; }

        /// <summary>
        /// Reads the subclass map with the current mute time. Example: in TwoSensorTTypeMutingVM
        /// the 60 s mute time gives 36. An unknown mute time throws, as in SyncTime.
        /// </summary>
        public byte TypeNumber
        {
            get
            {
                byte typeNumber = 0;
                if (MuteTimeAndTypeNumberMap.ContainsKey(MutingTime))
                {
                    typeNumber = MuteTimeAndTypeNumberMap[MutingTime];
                }
                else
                {
                    string message = string.Format("The Max Mute Time '{0}' is not included in the Muting configuration map", this.MutingTime);
                    Logger.Debug(message);
                    throw new Exception(message);
                }

                return typeNumber;
            }

            set
            {
                // Searches by value and takes the first match; a number not in the map leaves
                // MutingTime unchanged.
                foreach (KeyValuePair<string, byte> mapItem in MuteTimeAndTypeNumberMap)
                {
                    if (mapItem.Value == value)
                    {
                        MutingTime = mapItem.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Several mute times share one sync time: 10, 20 and 30 s map to 3 s, and 1800, 3600 and
        /// 28800 s map to 180 s. The None mute time maps to the None sync time.
        /// </summary>
        private Dictionary<string, string> configMap_ = new Dictionary<string, string>() {
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime10s, SafetyLogicEditorVMRes.MutingSynchTime3s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime20s, SafetyLogicEditorVMRes.MutingSynchTime3s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime30s, SafetyLogicEditorVMRes.MutingSynchTime3s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime60s, SafetyLogicEditorVMRes.MutingSynchTime6s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime300s, SafetyLogicEditorVMRes.MutingSynchTime30s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime900s, SafetyLogicEditorVMRes.MutingSynchTime90s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime1800s, SafetyLogicEditorVMRes.MutingSynchTime180s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime3600s, SafetyLogicEditorVMRes.MutingSynchTime180s},                                                                                             
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime28800s, SafetyLogicEditorVMRes.MutingSynchTime180s},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTimeNone, SafetyLogicEditorVMRes.MutingSynchTimeNone}
                                                                                         };
    }

    /// <summary>
    /// Supplies the type numbers for this muting variant and otherwise keeps the base behavior.
    /// </summary>
    public class TwoSensorTTypeMutingVM : SensorMutingVM
    {
        public TwoSensorTTypeMutingVM(VMBase parent)
            : base(parent)
        {
        }

        public TwoSensorTTypeMutingVM(VMBase parent, string defaultMutingTime)
            : base(parent, defaultMutingTime)
        {
        }

        protected override Dictionary<string, byte> MuteTimeAndTypeNumberMap
        {
            get { return muteTimeAndTypeNumberMap_; }
        }

        /// <summary>
        /// Covers the same ten mute times as configMap_, numbered 33 to 42 in the listed order, so
        /// every selectable time has a type number.
        /// </summary>
        private Dictionary<string, byte> muteTimeAndTypeNumberMap_ = new Dictionary<string, byte>() {
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime10s, 33},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime20s, 34},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime30s, 35},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime60s, 36},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime300s, 37},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime900s, 38},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime1800s, 39},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime3600s, 40},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTime28800s, 41},
                                                                                             {SafetyLogicEditorVMRes.MutingMaxMuteTimeNone, 42}
                                                                                         };
    }
}
