/*
 * Counts the files with a given extension in one recipe folder on the device, reporting each match
 * to the view model as it is found. The constructor mounts a FileManagementObject; Do_Work then
 * runs FindFirst, FindNext until it returns null, and FindClose, checking IsCancel and the view
 * model's online state along the way. RunWorker_Completed clears the count, the cancel flag and
 * the view model's search result, then disposes the worker, which detaches its handlers and
 * releases the mount.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    using System;
    using System.ComponentModel;
    using SELDALOR.Logger;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// This class file is responsible for Recipe File Count BackgroundWorker
    /// </summary>
    public class RecipeFileCountBackgroundWorker : BackgroundWorker, IDisposable
    {
        /// <summary>
        /// Initialize logger and log file path
        /// </summary>
        private static CCWLogger logger;

        /// <summary>
        /// It will contain file extension
        /// </summary>
        private string FileExtension = string.Empty;

        /// <summary>
        /// reference of ManageFactoryViewModel class
        /// </summary>
        private ManageFactoryViewModel ViewModel;

        /// <summary>
        /// To track search file count
        /// </summary>
        private int FileCount;

        /// <summary>
        /// Check whether the state is cancel
        /// </summary>
        public bool IsCancel;
        
        /// <summary>
        /// Recipe ID
        /// </summary>
        private string RecipeID;

        /// <summary>
        /// Mounted once in the constructor rather than per run, and released only in Dispose(bool),
        /// which the completion handler triggers.
        /// </summary>
        private TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.FileManagementObject _fileManagementObject;

        /// <summary>
        /// Initializes a new instance of the RecipeFileCountBackgroundWorker class.
        /// </summary>
        /// <param name="vm">View model parameter</param>
        /// <param name="fileExtension">File extension for search</param>
        /// <param name="recipeID">RecipeID</param>
        public RecipeFileCountBackgroundWorker(ManageFactoryViewModel vm, string fileExtension, string recipeID)
        {
            // The mount is opened even if the worker is never started; disposing is then its only
            // release.
            ViewModel = vm;
            RecipeID = recipeID;
            FileExtension = fileExtension;
            // Required, or ReportProgress and CancelAsync throw InvalidOperationException.
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            // Removed again in Dispose(bool) using equal delegates.
            DoWork += new DoWorkEventHandler(Do_Work);
            ProgressChanged += new ProgressChangedEventHandler(Progress_Changed);
            RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorker_Completed);
            _fileManagementObject = new FileManagementObject(new TELVEVIO.Protocol.CIP.PipeTransportDriver());
            _fileManagementObject.Mount();
        }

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
                    // GetCurrentMethod is the getter, so the logger is named after this class.
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// To search file count
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">DoWork Event Args</param>
        private void Do_Work(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The only percentage reported; the search itself reports running file counts
                // through the view model.
                ReportProgress(0);
                FileCount = 0;
                FileParameters fp = null;
                // When offline nothing is searched, but completion still clears the view model's
                // search result.
                if (this.ViewModel.IsOnline)
                {
                    string recipePath = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP.DLGRCP_FileManagement.GetRecipePath(_fileManagementObject);
                    // A null or empty recipe path skips the search.
                    if (!string.IsNullOrEmpty(recipePath))
                    {
                        // Searches the subfolder named by RecipeID; a null RecipeID makes
                        // Path.Combine throw ArgumentNullException, which lands in the catch
                        // below.
                        string findPath = System.IO.Path.Combine(recipePath, RecipeID);
                        if (findPath != null && !findPath.Equals(".") && !findPath.Equals(".."))
                        {
                            // Checked before the search is opened; FindClose is only sent while
                            // the view model is online.
                            if (this.IsCancel || !this.ViewModel.IsOnline)
                            {
                                if (this.ViewModel.IsOnline)
                                {
                                    _fileManagementObject.FindClose();
                                }
                                e.Cancel = true;
                                return;
                            }
                            // FindFirst opens a search that FindNext continues; every exit below
                            // that happens while online ends it with FindClose.
                            fp = _fileManagementObject.FindFirst(findPath, FileExtension);
                            if (fp != null)
                            {
                                // Counts start at 1 for the first match: a folder with three files
                                // produces SetFileCountAndName calls with 1, 2 and 3.
                                FileCount++;
                                ViewModel.SetFileCountAndName(FileCount, fp);
                                do
                                {
                                    fp = _fileManagementObject.FindNext();
                                    if (fp != null)
                                    {
                                        // Cancellation is tested only after FindNext returns
                                        // another match, and that match is then not reported.
                                        if (this.IsCancel || !this.ViewModel.IsOnline)
                                        {
                                            if (this.ViewModel.IsOnline)
                                            {
                                                _fileManagementObject.FindClose();
                                            }
                                            e.Cancel = true;
                                            return;
                                        }
                                        FileCount++;
                                        ViewModel.SetFileCountAndName(FileCount, fp);
                                    }
                                } while (fp != null);
                            }
                            // Also reached when FindFirst found nothing, closing the empty search.
                            if (this.ViewModel.IsOnline)
                            {
                                _fileManagementObject.FindClose();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and kept in e.Result with e.Cancel left false;
                // completion does not read Result, so a failure shows only in the log.
                Logger.Error(ex.Message);
                e.Result = ex;
                CancelAsync();
            }
        }

        /// <summary>
        /// To report search progress
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">ProgressChanged Event Args</param>
        private void Progress_Changed(object sender, ProgressChangedEventArgs e)
        {
            ViewModel.ReportProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// To handle search complete
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">RunWorker Completed Event Args</param>
        private void RunWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Resets the count and the cancel request so neither carries past this run.
            FileCount = 0;
            this.IsCancel = false;
            // The search result is cleared whatever the outcome, cancelled or not.
            ViewModel.SetFileSearchResult(null);
            // Component.Dispose runs Dispose(true), detaching the handlers and releasing the mount
            // opened in the constructor.
            base.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate removes the earlier one because delegates compare equal by target
                // and method.
                DoWork -= new DoWorkEventHandler(Do_Work);
                ProgressChanged -= new ProgressChangedEventHandler(Progress_Changed);
                RunWorkerCompleted -= new RunWorkerCompletedEventHandler(RunWorker_Completed);
                if (_fileManagementObject != null) 
                {
                    _fileManagementObject.Dispose();
                }
            }

            // Base cleanup follows this class's own release of the mount.
            base.Dispose(disposing);
        }
    }
}
