using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// This interface defines methods needs to be implemented to report the CCWExceptions
    /// </summary>
    public interface IExceptionReporter
    {
        /// <summary>
        /// Call this method when an Exception to report but all ready CCW is reporting some other message.
        /// So this method Queues given Exception in the queue and the CCW will report the Exceptions in the Queue
        /// </summary>
        /// <param name="paneTitle"></param>
        /// <param name="exception"></param>
        void Report(string paneTitle, CCWException exception);

        /// <summary>
        /// Call this method when an Exception to report but all ready CCW is reporting some other message.
        /// So this method Queues given Exceptions in the queue and the CCW will report the Exceptions in the Queue
        /// </summary>
        /// <param name="paneTitle"></param>
        /// <param name="exceptions"></param>
        void Report(string paneTitle, IEnumerable<CCWException> exceptions);
    }
}
