using System.Linq;
using System.Diagnostics;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Contains information about a value from a TimedUpdates instance.
    /// </summary>
    [DebuggerDisplay("{Source} - {Data}")]
    public struct TimedUpdateInfo
    {
        /// <summary>
        /// Only this library builds instances; a default value has a null Source.
        /// </summary>
        internal TimedUpdateInfo(KindredData data, IChangingValue source, bool updateSuccessful)
            : this()
        {
            Data = data;
            Source = source;
            UpdateSuccessful = updateSuccessful;
        }

        /// <summary>
        /// The data for the update.
        /// </summary>
        public KindredData Data { get; private set; }

        /// <summary>
        /// The IReadableValue that began the update.
        /// </summary>
        public IChangingValue Source { get; private set; }

        /// <summary>
        /// Was the update successful or not.
        /// </summary>
        public bool UpdateSuccessful { get; set; }
    }
}
