/*
 * Contract exposing upload/download and Zalvelia accept/cancel activity flags, with calls to clear
 * one flag or reset the monitor.
 */
namespace SELDALOR.RunModeDownload
{
    public interface IRmdOperationMonitor
    {
        /// <summary>
        /// ProjSynchupTransaction sets this true when a download or upload it started finishes, and
        /// clears it just before starting one.
        /// </summary>
        bool IsExecuteUploadDownlodByEnterRmc { get; }

        void ResetIsExecuteUploadDownlodByEnterRmc();

        void Reset();

        bool IsExecutingZalveliaAcceptCancel { get; }
    }
}
