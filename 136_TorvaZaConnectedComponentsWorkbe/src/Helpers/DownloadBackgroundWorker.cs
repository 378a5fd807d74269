/*
 * Transfers every checked file in the view model's file search result on a background thread,
 * placing each under the device recipe path plus the file's parent directory name. Do_Work mounts
 * a FileManagementObject and goes through the checked files while the view model stays online with
 * a memory card present, reporting percentage progress that Progress_Changed passes to the view
 * model. RunWorker_Completed then picks a cancelled, failed, partial or successful status message,
 * posts it and disposes the worker, which detaches all three handlers and releases the file
 * object.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Media;
    using SELDALOR.Logger;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// This class is responsible for the download background worker
    /// </summary>
    public class DownloadBackgroundWorker : BackgroundWorker, IDisposable
    {
        /// <summary>
        /// reference of ManageFactoryViewModel class
        /// </summary>
        private ManageFactoryViewModel ViewModel;

        /// <summary>
        /// Initialize logger and log file path
        /// </summary>
        private static CCWLogger logger;

        /// <summary>
        /// To maintain current download file count
        /// </summary>
        private int CurrentDownloadFileCount;

        /// <summary>
        /// To maintain total download file count
        /// </summary>
        private int TotalDownloadFileCount;

        /// <summary>
        /// To show message for current upload and delete
        /// </summary>
        private string UploadDeleteProgress;

        /// <summary>
        /// Created and mounted anew each time Do_Work runs past its online and null-list check; it
        /// is released only in Dispose(bool).
        /// </summary>
        private TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.FileManagementObject _fileManagementObject;

        /// <summary>
        /// Gets the Logger Object
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        protected static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // Created on first use; GetCurrentMethod here is the property getter, so
                    // DeclaringType is this class and log entries carry its name.
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DownloadBackgroundWorker class.
        /// </summary>
        /// <param name="vm">View model parameter</param>
        public DownloadBackgroundWorker(ManageFactoryViewModel vm)
        {
            ViewModel = vm;
            // Both flags are required: without them ReportProgress and CancelAsync throw
            // InvalidOperationException.
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            // The three handlers are removed again in Dispose(bool) using equal delegates.
            DoWork += new DoWorkEventHandler(Do_Work);
            ProgressChanged += new ProgressChangedEventHandler(Progress_Changed);
            RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorker_Completed);
        }

        /// <summary>
        /// To download datalog files
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">DoWork Event Args</param>
        private void Do_Work(object sender, DoWorkEventArgs e)
        {
            // An offline view model or a null list skips all work; completion then sees zero of
            // zero files and posts the success message.
            var down_filelist = ViewModel.GetFileSearchResult();
            if (ViewModel.IsOnline && down_filelist != null)
            {
                try
                {
                    ReportProgress(0);
                    CurrentDownloadFileCount = 0;
                    _fileManagementObject = new FileManagementObject(new TELVEVIO.Protocol.CIP.PipeTransportDriver());
                    _fileManagementObject.Mount();
                    // Only checked entries are counted, the same set the loop walks, so a run that
                    // transfers every file ends with the current count equal to the total.
                    TotalDownloadFileCount = down_filelist.Where(x => x.IsChecked == true).ToList().Count;
                    string recipePath = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP.DLGRCP_FileManagement.GetRecipePath(_fileManagementObject);
                    _fileManagementObject.EnsureDirectory(recipePath);
                    foreach (var f in down_filelist.Where(x => x.IsChecked == true).ToList())
                    {
                        // Cancellation, online state and memory card are checked again for each
                        // file; a file reached while any check fails is skipped and e.Cancel marks
                        // the run cancelled.
                        if (CancellationPending == false && this.ViewModel.IsOnline && this.ViewModel.IsMemoryCardPresent)
                        {
                            // Gives the worker thread the UI culture, so the resource string on
                            // the next line is formatted in the interface language.
                            Thread.CurrentThread.CurrentUICulture = ThreadCultureUtil.CurrentThreadCulture.GetCurrentUICultureInfo();
                            // Shows the files finished so far, for example 0 of 4 before the first
                            // transfer.
                            UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DownloadingMessage, CurrentDownloadFileCount, TotalDownloadFileCount);
                            ViewModel.ReportStatus(UploadDeleteProgress, false, 0);
                            string pcPath = Path.Combine(recipePath, f.File.ParentDirectoryName);
                            var result = _fileManagementObject.DownloadFile(f.File, pcPath);
                            // Only a result of 0 counts; any other result leaves the file
                            // uncounted, so completion reports a partial download.
                            if (result == 0)
                            {
                               CurrentDownloadFileCount++;
                               // Percentage of checked files done: 3 of 4 gives 300 / 4 = 75. The
                               // total is at least 1 here, since the loop only visits checked
                               // entries.
                               int progress1 = (int)((double)(CurrentDownloadFileCount * 100) / TotalDownloadFileCount);
                               ReportProgress(progress1);
                            }
                        }
                        else 
                        {
                            e.Cancel = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is stored in e.Result instead of being rethrown and e.Cancel
                    // stays false, so completion takes the unsuccessful branch and turns the bar
                    // red; CancelAsync only sets CancellationPending.
                    Logger.Error(ex.Message);
                    e.Result = ex;
                    CancelAsync();
                }
            }
        }

        /// <summary>
        /// To report download progress
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">ProgressChanged Event Args</param>
        private void Progress_Changed(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises ProgressChanged through the synchronization context captured
            // by RunWorkerAsync, so the view model is updated on that thread.
            ViewModel.ReportProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// To handle download file complete
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">RunWorker Completed Event Args</param>
        private void RunWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancellation is tested first, so a cancelled run shows the cancelled message even if
            // it also skipped files or stored an error.
            if (e.Cancelled)
            {
                UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_OperationCancelled, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DownloadButtonCaption);
            }
            else if (e.Result != null || e.Error != null)
            {
                UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_Unsuccessful, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DownloadButtonCaption);
                ViewModel.SetProgressBarColor(Brushes.Red);
            }

            // Everything completed normally
            else if (!e.Cancelled)
            {
                // Fewer successful transfers than checked files, such as 3 of 4, gives the partial
                // message and a red bar.
                if (CurrentDownloadFileCount < TotalDownloadFileCount)
                {
                    UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageLog_PartialDownload, CurrentDownloadFileCount, TotalDownloadFileCount);
                    ViewModel.SetProgressBarColor(Brushes.Red);
                }
                else
                {
                    UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_Successful, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DownloadButtonCaption);
                }
            }

            ViewModel.ReportStatus(UploadDeleteProgress, true, 0);
            // Component.Dispose calls the overridden Dispose(true), so the handlers are detached
            // and the file object released once the final status is posted.
            base.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A newly created delegate removes the earlier one because delegates compare equal
                // by target and method.
                DoWork -= new DoWorkEventHandler(Do_Work);
                ProgressChanged -= new ProgressChangedEventHandler(Progress_Changed);
                RunWorkerCompleted -= new RunWorkerCompletedEventHandler(RunWorker_Completed);
                if (_fileManagementObject != null) 
                {
                    _fileManagementObject.Dispose();
                }
            }

            // Base cleanup runs after this class has released its own resources.
            base.Dispose(disposing);
        }
    }
}
