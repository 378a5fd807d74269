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
    public partial class TimedUpdateEventArgs
    {
        /// <summary>
        /// Gets the current value for an IReadableValue as has been updated by this TimedUpdate instance.
        /// </summary>
        public TimedUpdateInfo GetCurrentValue(IReadableValue readableValue)
        {
            foreach(var val in CurrentUpdates)
            {
                // Compared by reference; null when nothing matches.
                if (val.DataSource == readableValue) return val;
            }
            return null;
        }

        /// <summary>
        /// Gets the current value for an IChangingValue as has been updated by this TimedUpdate instance.
        /// </summary>
        public TimedUpdateInfo GetCurrentValue(IChangingValue changingValue)
        {
            foreach(var val in CurrentUpdates)
            {
                if (val.DataSource == changingValue) return val;
            }
            return null;
        }

        /// <summary>
        /// Gets a list of timed updates for values that have been updated (delta from last update.)
        /// </summary>
        public IEnumerable<TimedUpdateInfo> TimedUpdates
        {
            get
            {
                return CurrentUpdates;
            }
        }
    }
}
