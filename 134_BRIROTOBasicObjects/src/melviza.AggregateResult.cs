/*
 * Combines many results into one. The base is built from the worst of them, and Results keeps
 * every entry, with nested aggregates spread into it. GetInnerResult ranks a failure above a
 * cancellation above success, and LoggingMessage writes each kept result under the combined
 * message.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BRIROTO.BasicObjects
{
    public class AggregateResult : ResultInfo
    {
        public List<ResultInfo> Results
        {
            get;
            private set;
        }

        /// <summary>
        /// results is enumerated twice, once for the base and once here, so it must yield the same
        /// items both times. InnerResult is cleared so the parts appear only through Results. Null
        /// entries are kept in the list, since null is not an AggregateResult.
        /// </summary>
        public AggregateResult(IEnumerable<ResultInfo> results)
            : base(GetInnerResult(results))
        {
            InnerResult = null;
            Results = new List<ResultInfo>();
            foreach (ResultInfo result in results)
            {
                // Flatten nested aggregates.
                if (result is AggregateResult)
                {
                    // Each aggregate was flattened when it was built, so spreading one level
                    // leaves no aggregate inside Results.
                    Results.AddRange((result as AggregateResult).Results);
                }
                else
                {
                    Results.Add(result);
                }
            }
        }

        /// <summary>
        /// Starts from success, lets a cancellation replace success, and lets a failure replace
        /// success or a cancellation, after which the first failure stays: for success, canceled A,
        /// failure B, failure C it returns B. Nulls are skipped, and an empty input gives the
        /// success result.
        /// </summary>
        private static ResultInfo GetInnerResult(IEnumerable<ResultInfo> results)
        {
            ResultInfo worst = ResultInfo.GetSuccessResult();
            foreach (ResultInfo result in results)
            {
                if (result == null)
                {
                    continue;
                }

                if (result.IsCanceled && worst.IsSuccess)
                {
                    worst = result;
                }
                else if (!result.IsSuccess)
                {
                    if (worst.IsSuccess || worst.IsCanceled)
                    {
                        worst = result;
                    }
                }
            }
            return worst;
        }

        protected internal override string LoggingMessage
        {
            get
            {
                // Nulls are dropped before counting, so the count covers real entries only; each
                // entry's own LoggingMessage is nested under its header.
                StringBuilder sb = new StringBuilder(base.LoggingMessage);
                List<ResultInfo> list = new List<ResultInfo>(Results);
                list.RemoveAll((ResultInfo r) => { return ReferenceEquals(r, null); });

                sb.AppendLine();
                sb.AppendLine(String.Format("\tThere are {0} Errors aggregated.", list.Count));
                foreach (ResultInfo result in list)
                {
                    sb.Append("\t");
                    sb.AppendLine(result.ErrorMessage.Header);
                    sb.Append("\t\t");
                    sb.AppendLine(result.LoggingMessage);
                }

                return sb.ToString();
            }
        }
    }
}
