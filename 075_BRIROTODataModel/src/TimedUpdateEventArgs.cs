using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using System.Collections;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Carries one callback's values; the list is copied when the args are built.
    /// </summary>
    public class TimedUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the TimedUpdateEventArgs class.
        /// </summary>
        public TimedUpdateEventArgs(IEnumerable<TimedUpdateInfo> updates, DateTime intervalStart)
        {
            IntervalStart = intervalStart;
            // A copy is taken so later changes to the source sequence do not change this event.
            m_values = new List<TimedUpdateInfo>(updates);
        }

        /// <summary>
        /// Gets the current value for an IReadableValue as has been updated by this TimedUpdate instance.
        /// </summary>
        public TimedUpdateInfo GetCurrentValue(IReadableValue readableValue)
        {
            foreach(var val in m_values)
            {
                // Compared by reference; when nothing matches, a default TimedUpdateInfo with a
                // null Source and null Data is returned.
                if (val.Source == readableValue) return val;
            }
            return default(TimedUpdateInfo);
        }

        /// <summary>
        /// Gets the current value for an IChangingValue as has been updated by this TimedUpdate instance.
        /// </summary>
        public TimedUpdateInfo GetCurrentValue(IChangingValue changingValue)
        {
            foreach(var val in m_values)
            {
                if (val.Source == changingValue) return val;
            }
            return default(TimedUpdateInfo);
        }

        readonly List<TimedUpdateInfo> m_values;

        /// <summary>
        /// Gets the start of the time interval for these values.
        /// </summary>
        public DateTime IntervalStart { get; private set; }

        /// <summary>
        /// Gets a list of timed updates for values that have been updated (delta from last update.)
        /// </summary>
        public IEnumerable<TimedUpdateInfo> TimedUpdates
        {
            get
            {
                // Returned as the list itself, so a caller could cast it back and change it.
                return m_values;
            }
        }
    }
}
