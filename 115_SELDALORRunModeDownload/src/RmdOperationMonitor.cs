/*
 * Keeps four process-wide flags in a singleton: whether entering run mode triggered an upload or
 * download, whether an accept or cancel is running, and whether there are untested or uncommitted
 * changes. The fields are volatile, so a value written on one thread is seen by reads on other
 * threads without locking. Each flag is read and written on its own.
 */
namespace SELDALOR.RunModeDownload
{
    public class RmdOperationMonitor : IRmdOperationMonitor
    {
        /// <summary>
        /// Every flag starts false.
        /// </summary>
        private volatile bool _isExecuteUploadDownloadByEnterRmc = false;
        private volatile bool _isExecutingZalveliaAcceptCancel = false;

        private volatile bool _hasUntestChangesInRmc = false;
        private volatile bool _hasUncommittedChangesInRmc = false;

        public static RmdOperationMonitor Instance { get; private set; }

        static RmdOperationMonitor()
        {
            Instance = new RmdOperationMonitor();
        }

        private RmdOperationMonitor()
        {
        }

        public bool IsExecuteUploadDownlodByEnterRmc
        {
            get 
            {
                return _isExecuteUploadDownloadByEnterRmc;
            }
            set
            {
                _isExecuteUploadDownloadByEnterRmc = value;
            }
        }

        public bool IsExecutingZalveliaAcceptCancel
        {
            get 
            { 
                return _isExecutingZalveliaAcceptCancel; 
            }
            set
            {
                _isExecutingZalveliaAcceptCancel = value;
            }
        }

        /// <summary>
        /// Clears only the two operation flags; the untested and uncommitted change flags keep
        /// their values.
        /// </summary>
        public void Reset()
        {
            _isExecuteUploadDownloadByEnterRmc = false;
            _isExecutingZalveliaAcceptCancel = false;
        }

        /// <summary>
        /// Clears just the upload/download flag and leaves the accept/cancel flag as it is.
        /// </summary>
        public void ResetIsExecuteUploadDownlodByEnterRmc()
        {
            _isExecuteUploadDownloadByEnterRmc = false;
        }

        public bool HasUntestChangesInRmc
        {
            get { return _hasUntestChangesInRmc; }
            set { _hasUntestChangesInRmc = value; }
        }

        public bool HasUncommittedChangesInRmc
        {
            get { return _hasUncommittedChangesInRmc; }
            set { _hasUncommittedChangesInRmc = value; }
        }
    }
}
