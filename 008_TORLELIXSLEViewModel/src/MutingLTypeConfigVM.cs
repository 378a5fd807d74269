/*
 * Holds the L-type muting settings: two synchronisation times and a muting time made of a unit and
 * a count. Choosing a unit sets the allowed maximum and resets Time to 1, so a count must be
 * assigned after its unit. MutingTime packs unit and count into one byte by adding the count to a
 * per-unit start offset, and its setter unpacks such a byte the same way. Every value change is
 * announced through OnPropertyChangedAndTriggerDirty.
 */
using System;
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class MutingLTypeConfigVM : VMBase
    {
        #region Constants
        /// <summary>
        /// Lowest count for every unit, and the value Time is reset to whenever the unit changes.
        /// </summary>
        private const byte TimeValueMin = 1;

        // Second: 1~59 [S]
        // Minute: 1~59 [per M]
        // Hour: 1~23 [per H]
        // Day: 1~10 [per D]
        private const byte SecondValueMax = 59;
        private const byte MinuteValueMax = 59;
        private const byte HourValueMax = 23;
        private const byte DayValueMax = 10;

        /// <summary>
        /// Start offsets for the packed MutingTime byte. Seconds use 0–63, minutes 64–127, hours
        /// 128–159 and days 160 and up. For example, 1 minute packs to 65.
        /// </summary>
        private const byte MutingTimeStartedIndexForSecond = 0;
        private const byte MutingTimeStartedIndexForMinute = 64;
        private const byte MutingTimeStartedIndexForHour = 128;
        private const byte MutingTimeStartedIndexForDay = 128 + 32;

        /// <summary>
        /// Bounds for the two synchronisation times, exposed through LTypeSynchTimeMin and
        /// LTypeSynchTimeMax.
        /// </summary>
        private const byte SynchTimeMinValue = 1;
        private const byte SynchTimeMaxValue = 200;
        /// <summary>
        /// Fixed value returned by TypeNumber.
        /// </summary>
        private const byte LTypeTypeNumberValue = 65;

        #endregion
        #region Data Members

        private byte s1S2SynchTime_ = 0;
        private byte s2LCSynchTime_ = 0;

        /// <summary>
        /// Built on first read of TimeUnits, with one item per MutingLTypeTimeUnits value in the
        /// order Enum.GetValues returns them.
        /// </summary>
        private List<ListItem<MutingLTypeTimeUnits>> timeUnits_;
        /// <summary>
        /// Null until the constructor selects a unit. The SelectedTimeUnit getter dereferences it,
        /// so no unit-based member may be read before that.
        /// </summary>
        private ListItem<MutingLTypeTimeUnits> selectedTimeUnitItem_;

        private byte timeMax_;
        private byte time_;

        #endregion // Data Members

        #region Properties

        public byte LTypeSynchTimeMin
        {
            get
            {
                return SynchTimeMinValue;
            }
        }

        public byte LTypeSynchTimeMax
        {
            get
            {
                return SynchTimeMaxValue;
            }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// The unit is selected before Time is set. Selecting it runs UpdateTimeRange, which
        /// already sets TimeMax and Time to 1, so the final Time assignment raises no change.
        /// </summary>
        public MutingLTypeConfigVM(VMBase parent)
            : base(parent)
        {
            S1S2SynchTime = LTypeSynchTimeMin;
            S2LCSynchTime = LTypeSynchTimeMin;

            SelectedTimeUnit = MutingLTypeTimeUnits.Second;

            Time = TimeValueMin;
        }

        #endregion // Constructor

        #region Properties

        public byte S1S2SynchTime
        {
            get
            {
                return s1S2SynchTime_;
            }

            set
            {
                if (s1S2SynchTime_ != value)
                {
                    s1S2SynchTime_ = value;
                    OnPropertyChangedAndTriggerDirty("S1S2SynchTime");
                }
            }
        }

        public byte S2LCSynchTime
        {
            get
            {
                return s2LCSynchTime_;
            }

            set
            {
                if (s2LCSynchTime_ != value)
                {
                    s2LCSynchTime_ = value;
                    OnPropertyChangedAndTriggerDirty("S2LCSynchTime");
                }
            }
        }

        public List<ListItem<MutingLTypeTimeUnits>> TimeUnits
        {
            get
            {
                if (timeUnits_ == null)
                {
                    timeUnits_ = new List<ListItem<MutingLTypeTimeUnits>>();
                    foreach (MutingLTypeTimeUnits eventItem in Enum.GetValues(typeof(MutingLTypeTimeUnits)))
                    {
                        timeUnits_.Add(new ListItem<MutingLTypeTimeUnits>(eventItem));
                    }
                }

                return timeUnits_;
            }
        }

        /// <summary>
        /// The setter looks up the item with the matching enum value in TimeUnits and routes
        /// through SelectedTimeUnitItem, so range updates and notifications happen in one place. A
        /// value with no item changes nothing.
        /// </summary>
        private MutingLTypeTimeUnits SelectedTimeUnit
        {
            get
            {
                return selectedTimeUnitItem_.EnumItemValue;
            }

            set
            {
                foreach (ListItem<MutingLTypeTimeUnits> item in TimeUnits)
                {
                    if (item.EnumItemValue == value)
                    {
                        SelectedTimeUnitItem = item;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// TimeMax and Time are updated before this property's own change notice is raised, so
        /// listeners see the new range first.
        /// </summary>
        public ListItem<MutingLTypeTimeUnits> SelectedTimeUnitItem
        {
            get
            {
                return selectedTimeUnitItem_;
            }

            set
            {
                if (selectedTimeUnitItem_ != value)
                {
                    selectedTimeUnitItem_ = value;

                    UpdateTimeRange();

                    OnPropertyChangedAndTriggerDirty("SelectedTimeUnitItem");
                }
            }
        }

        /// <summary>
        /// Each unit change resets Time to 1. For example, Time 30 in seconds switched to Day gives
        /// TimeMax 10 and Time 1. A unit not listed in the switch keeps the old TimeMax.
        /// </summary>
        private void UpdateTimeRange()
        {
            switch (SelectedTimeUnit)
            {
                case MutingLTypeTimeUnits.Second:
                    {
                        TimeMax = SecondValueMax;
                        break;
                    }

                case MutingLTypeTimeUnits.Minute:
                    {
                        TimeMax = MinuteValueMax;
                        break;
                    }

                case MutingLTypeTimeUnits.Hour:
                    {
                        TimeMax = HourValueMax;
                        break;
                    }

                case MutingLTypeTimeUnits.Day:
                    {
                        TimeMax = DayValueMax;
                        break;
                    }
            }

            Time = TimeValueMin;
        }

        public byte TimeMin
        {
            get
            {
                return TimeValueMin;
            }
        }

        public byte TimeMax
        {
            get
            {
                return timeMax_;
            }

            set
            {
                if (timeMax_ != value)
                {
                    timeMax_ = value;
                    OnPropertyChangedAndTriggerDirty("TimeMax");
                }
            }
        }

        public byte Time
        {
            get
            {
                return time_;
            }

            set
            {
                if (time_ != value)
                {
                    time_ = value;
                    OnPropertyChangedAndTriggerDirty("Time");
                }
            }
        }


        public byte TypeNumber
        {
            get
            {
                return LTypeTypeNumberValue;
            }
        }

        /// <summary>
        /// Packs the unit and count into one byte as offset plus Time. For example, Hour with Time
        /// 5 gives 128 + 5 = 133, and Day with Time 10 gives 160 + 10 = 170.
        /// </summary>
        public byte MutingTime
        {
            get
            {
                byte timeUnitIndex = 0;

                switch (SelectedTimeUnit)
                {
                    case MutingLTypeTimeUnits.Second:
                        {
                            timeUnitIndex = MutingTimeStartedIndexForSecond;
                            break;
                        }

                    case MutingLTypeTimeUnits.Minute:
                        {
                            timeUnitIndex = MutingTimeStartedIndexForMinute;
                            break;
                        }

                    case MutingLTypeTimeUnits.Hour:
                        {
                            timeUnitIndex = MutingTimeStartedIndexForHour;
                            break;
                        }

                    case MutingLTypeTimeUnits.Day:
                        {
                            timeUnitIndex = MutingTimeStartedIndexForDay;
                            break;
                        }
                }

                return (byte)(timeUnitIndex + Time);
            }

            // Unpacks by comparing with the start offsets in ascending order. For example, 133
            // falls below 160 but not below 128, so it gives Hour with Time 5. The unit is set
            // first because that resets Time to 1; assigning Time afterwards keeps the decoded
            // count. An input of 0 gives Second with Time 0.
            set
            {
                byte timeValue = TimeValueMin;

                if (value < MutingTimeStartedIndexForMinute)
                {
                    SelectedTimeUnit = MutingLTypeTimeUnits.Second;
                    timeValue = value;
                }
                else if (value < MutingTimeStartedIndexForHour)
                {
                    SelectedTimeUnit = MutingLTypeTimeUnits.Minute;
                    timeValue = (byte)(value - MutingTimeStartedIndexForMinute);
                }
                else if (value < MutingTimeStartedIndexForDay)
                {
                    SelectedTimeUnit = MutingLTypeTimeUnits.Hour;
                    timeValue = (byte)(value - MutingTimeStartedIndexForHour);
                }
                else
                {
                    SelectedTimeUnit = MutingLTypeTimeUnits.Day;
                    timeValue = (byte)(value - MutingTimeStartedIndexForDay);
                }

                Time = timeValue;
            }
        }

        #endregion // Properties
    }
}
