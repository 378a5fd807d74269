/*
 * One notice of a data change: the value, the source it came from, the result of the operation,
 * and whether a write produced it.
 */
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    [DebuggerDisplay("{Source} - {Data}")]
    public class DataChangingDatum
    {
        public KindredData Data { get; private set; }
        public IChangingValue Source { get; private set; }
        public ResultInfo Result { get; private set; }
        public bool FromWrite { get; private set; }
        /// <summary>
        /// FromWrite stays false with this constructor, so a notice built here counts as coming
        /// from a read.
        /// </summary>
        public DataChangingDatum(KindredData data, IChangingValue source, ResultInfo result)
        {
            Data = data;
            Source = source;
            Result = result;
        }

        public DataChangingDatum(KindredData data, IChangingValue source, bool fromWrite, ResultInfo result)
        {
            Data = data;
            Source = source;
            FromWrite = fromWrite;
            Result = result;
        }
    }
}
