using System;

namespace SELDALOR.CustomControls.AsyncUIService
{
    /// <summary>
    /// The progress of an asynchronous work item: the percentage done and a message to show.
    /// </summary>
    public class AsyncEventArgs : EventArgs
    {
        public int Percentage { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// A long task run in steps: begun and polled on a worker thread, ended on the UI thread,
    /// each step returning a result code (0 is success).
    /// </summary>
    public interface IAsyncWorkItem
    {
        int BeginTransaction(object sender, AsyncEventArgs args);

        int EndTransaction(object sender, AsyncEventArgs args);

        int CancelTransaction(object sender, AsyncEventArgs args);

        int QueryStatus(object sender, AsyncEventArgs args);
    }
}
