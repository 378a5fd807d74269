/*
 * The outcome of an operation: success, canceled, or failed with a lazily created error text,
 * optional help file and topic, and an optional chain of inner results. Static helpers build
 * success and canceled results and merge several results. When merging, a canceled result wins
 * over failures, and remaining failures are gathered into an AggregateResult. The static
 * constructor registers a log4net renderer for the type, and LogDirectory reads the folder of the
 * root RollingFile appender. The success and cancel flags can only be set inside this class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.ObjectRenderer;
using log4net.Repository.Hierarchy;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    [DebuggerStepThrough]
    [DebuggerDisplay("{ToString()}")]
    public class ResultInfo
    {
        /// <summary>
        /// Runs once before the type is first used, so the renderer is registered before any result
        /// instance exists.
        /// </summary>
        static ResultInfo()
        {
            LogManager.GetRepository().RendererMap.Put(typeof(ResultInfo), new ResultInfoRenderer());
        }

        public static string LogDirectory
        {
            get
            {
                // Returns an empty string when there is no log4net Hierarchy or no root appender
                // named RollingFile.
                var hierarchy = LogManager.GetRepository() as Hierarchy;
                RollingFileAppender appender = null;
                if (hierarchy != null)
                {
                    appender = hierarchy.Root.GetAppender("RollingFile") as RollingFileAppender;
                }
                if (appender != null)
                {
                    // The appender's file path gives the log file, and its Directory gives the
                    // folder.
                    var file = new FileInfo(appender.File);
                    if (file != null)
                    {
                        return file.Directory.FullName;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Backing field for ErrorMessage; it stays null until the getter creates it or a value is
        /// assigned.
        /// </summary>
        ResultInfoErrorText m_errorText;

        /// <summary>
        /// The help fields start empty, IsCanceled starts false and the error text starts null.
        /// </summary>
        protected ResultInfo(bool isSuccess)
        {
            IsSuccess = isSuccess;
            HelpFileName = string.Empty;
            HelpTopic = string.Empty;
        }

        /// <summary>
        /// Rejects the contradictory pair of success and canceled.
        /// </summary>
        protected ResultInfo(bool isSuccess, bool isCanceled)
            : this(isSuccess)
        {
            if (isSuccess && isCanceled)
            {
                throw new ArgumentException("A canceled result cannot be success");
            }
            IsCanceled = isCanceled;
        }

        /// <summary>
        /// Copies the inner result's flags, help fields and raw error field, which may be null, and
        /// links it as InnerResult. A null inner result gives a failed, non-canceled result whose
        /// help strings are null.
        /// </summary>
        public ResultInfo(ResultInfo innerResult)
        {
            if (!innerResult.IsNull())
            {
                ErrorMessage = innerResult.m_errorText;
                HelpFileName = innerResult.HelpFileName;
                HelpTopic = innerResult.HelpTopic;
                IsCanceled = innerResult.IsCanceled;
                IsSuccess = innerResult.IsSuccess;
                InnerResult = innerResult;
            }
            else
            {
                IsSuccess = false;
                IsCanceled = false;
            }
        }

        /// <summary>
        /// A non-null errorMessage replaces the inner result's text. When errorMessage is null, the
        /// inner result's text is not copied, and a fresh empty text appears on first read.
        /// </summary>
        public ResultInfo(ResultInfo innerResult, ResultInfoErrorText errorMessage)
        {
            if (!errorMessage.IsNull())
            {
                ErrorMessage = errorMessage;
            }

            if (!innerResult.IsNull())
            {
                HelpFileName = innerResult.HelpFileName;
                HelpTopic = innerResult.HelpTopic;
                IsCanceled = innerResult.IsCanceled;
                IsSuccess = innerResult.IsSuccess;
                InnerResult = innerResult;
            }
            else
            {
                IsSuccess = false;
                IsCanceled = false;
            }
        }

        public ResultInfo(ResultInfoErrorText errorMessage)
            : this(false)
        {
            ErrorMessage = errorMessage;
        }

        public ResultInfo(bool isSuccess, ResultInfoErrorText errorMessage)
            : this(isSuccess)
        {
            ErrorMessage = errorMessage;
        }

        public static ResultInfo GetSuccessResult()
        {
            var result = new ResultInfo(true);
            return result;
        }

        public static ResultInfo GetCanceledResult()
        {
            var result = new ResultInfo(false)
            {
                IsCanceled = true
            };

            return result;
        }

        /// <summary>
        /// Nulls and successes are skipped, and the first canceled result is returned as is,
        /// dropping any failures seen before it. For example, [success, failure A, canceled C,
        /// failure B] returns C, [success, failure A] returns an AggregateResult holding only A,
        /// and an empty list returns a new success.
        /// </summary>
        public static ResultInfo Aggregate(IEnumerable<ResultInfo> results)
        {
            var innerError = new List<ResultInfo>();
            foreach (var result in results)
            {
                if (result.IsNull() || result.IsSuccess)
                {
                    continue;
                }
                else if (result.IsCanceled)
                {
                    return result;
                }
                else
                {
                    innerError.Add(result);
                }
            }

            if (innerError.Count == 0)
            {
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                return new AggregateResult(innerError);
            }
        }

        /// <summary>
        /// Precedence: a null side yields the other side, then a canceled result wins (result1
        /// first), then a success yields the other side, and otherwise both failures are wrapped in
        /// an AggregateResult. For example, failure | success returns the failure, and success |
        /// success returns result1.
        /// </summary>
        public static ResultInfo operator |(ResultInfo result1, ResultInfo result2)
        {
            if (result1.IsNull())
            {
                return result2;
            }
            if (result2.IsNull())
            {
                return result1;
            }
            if (result1.IsCanceled)
            {
                return result1;
            }
            if (result2.IsCanceled)
            {
                return result2;
            }
            if (result2.IsSuccess)
            {
                return result1;
            }
            if (result1.IsSuccess)
            {
                return result2;
            }
            return new AggregateResult(new ResultInfo[] { result1, result2 });
        }

        public bool IsSuccess { get; private set; }
        public bool IsCanceled { get; private set; }

        public virtual ResultInfoErrorText ErrorMessage
        {
            [DebuggerStepThrough]
            get
            {
                // The lock keeps concurrent first reads from creating two different error texts.
                lock (this)
                {
                    if (m_errorText.IsNull()) m_errorText = new ResultInfoErrorText();
                }
                return m_errorText;
            }
            [DebuggerStepThrough]
            set { m_errorText = value; }
        }

        public virtual string HelpFileName { get; protected set; }
        public virtual string HelpTopic { get; protected set; }
        public ResultInfo InnerResult { get; protected set; }

        /// <summary>
        /// Gets the least inner result (the most basic)
        /// </summary>
        public virtual ResultInfo GetBaseResultInfo()
        {
            // Follows InnerResult links down to the deepest one; with no inner result it returns
            // this.
            var error = this;
            while (!error.InnerResult.IsNull())
            {
                error = error.InnerResult;
            }

            return error;
        }

        public override string ToString()
        {
            // Success and cancel are checked before the error text, so a successful result that
            // has an error text still prints Success.
            if (IsSuccess)
            {
                return "Success";
            }
            if (IsCanceled)
            {
                return "Canceled";
            }
            string result = string.Empty;
            // A failure prints as "Error: " followed by the header, or just "Error: " when the
            // header is null; reading ErrorMessage here creates the text if it was missing.
            if (ErrorMessage.Header != null)
            {
                result = ErrorMessage.Header;
            }
            return "Error: " + result;
        }

        internal protected virtual string LoggingMessage
        {
            get
            {
                // The message, a line break, then LogInfo; reading ErrorMessage creates an empty
                // text if none was set.
                var logMessage = new StringBuilder(ErrorMessage.Message);
                logMessage.AppendLine();
                logMessage.Append(ErrorMessage.LogInfo);

                return logMessage.ToString();
            }
        }
    }
}
