namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using SELDALOR.Logger;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// This class file is responsible for File Count BackgroundWorker
    /// </summary>
    public class FileCountBackgroundWorker : BackgroundWorker, IDisposable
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
        /// Instance of SelectedDatesCollection reference
        /// </summary>
        private SelectedDatesCollection SelectedDates;

        /// <summary>
        /// Instance of List reference
        /// </summary>
        private List<FileParameters> SearchFileNames;

        /// <summary>
        /// Check whether the state is cancel
        /// </summary>
        public bool IsCancel;

        /// <summary>
        /// Group folder file name part
        /// </summary>
        private readonly string GroupFolderName = "Grp";

        /// <summary>
        /// Group folder count
        /// </summary>
        private const int GroupFolderCount = 50;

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
                    logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        /// <summary>
        /// Initializes a new instance of the FileCountBackgroundWorker class.
        /// </summary>
        /// <param name="vm">View model parameter</param>
        /// <param name="_selectedDates">Selected dates for search</param>
        /// <param name="fileExtension">File extension for search</param>
        public FileCountBackgroundWorker(ManageFactoryViewModel vm, SelectedDatesCollection _selectedDates, string fileExtension)
        {
            ViewModel = vm;
            SelectedDates = _selectedDates;
            FileExtension = fileExtension;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            DoWork += new DoWorkEventHandler(Do_Work);
            ProgressChanged += new ProgressChangedEventHandler(Progress_Changed);
            RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorker_Completed);
            SearchFileNames = new List<FileParameters>();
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
                ReportProgress(0);
                FileCount = 0;
                SearchFileNames = new List<FileParameters>();
                _fileManagementObject = new FileManagementObject(new TELVEVIO.Protocol.CIP.PipeTransportDriver());
                _fileManagementObject.Mount();
                // Searching only proceeds when online, at least one date is chosen, and the folder
                // of the first selected date exists on the card.
                if (this.ViewModel.IsOnline && SelectedDates.Any() && TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP.DLGRCP_FileManagement.IsDatalogDateFolderPresent(_fileManagementObject, SelectedDates[0], true))
                {
                    foreach (DateTime date in this.SelectedDates)
                    {
                        // if we are able to get directory path proceed with read else skip
                        string dateFormatDirectoryName = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP.DLGRCP_FileManagement.GetDatalogDirectoryPath(_fileManagementObject, date);
                        if (!string.IsNullOrEmpty(dateFormatDirectoryName) && TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP.DLGRCP_FileManagement.IsDatalogDateFolderPresent(_fileManagementObject, date, false))
                        {
                            // Each date folder is probed for group folders Grp01 to Grp50; a
                            // missing group folder throws DirectoryNotFoundException and is
                            // skipped.
                            for (int groupFolderCounter = 1; groupFolderCounter <= GroupFolderCount; groupFolderCounter++)
                            {
                                // The search handle is closed only while online, since closing
                                // needs the connection; the run is then marked cancelled.
                                if (this.IsCancel || !this.ViewModel.IsOnline)
                                {
                                    if (this.ViewModel.IsOnline)
                                    {
                                        _fileManagementObject.FindClose();
                                    }
                                    e.Cancel = true;
                                    return;
                                }

                                // The two-digit format makes group 7 become Grp07.
                                string groupFolder = GroupFolderName + groupFolderCounter.ToString("00");
                                string findPath = System.IO.Path.Combine(dateFormatDirectoryName, groupFolder);

                                FileParameters fp;

                                try
                                {
                                    // The date is passed so the search returns files for this date
                                    // folder only.
                                    fp = _fileManagementObject.FindFirst(findPath, FileExtension, date);
                                }
                                catch (System.IO.DirectoryNotFoundException)
                                {
                                    continue;
                                }

                                // Each found file is added and the running count pushed to the
                                // view model so the user sees it grow.
                                while (fp != null)
                                {
                                    if (this.IsCancel || !ViewModel.IsOnline)
                                    {
                                        if (this.ViewModel.IsOnline)
                                        {
                                            _fileManagementObject.FindClose();
                                        }
                                        e.Cancel = true;
                                        return;
                                    }
                                    SearchFileNames.Add(fp);
                                    FileCount++;
                                    ViewModel.SetFileCount(FileCount);
                                    //Get the next one from the search results
                                    fp = _fileManagementObject.FindNext(date);
                                }
                                // Every group folder search is closed before the next is opened,
                                // as only one find session runs at a time.
                                if (this.ViewModel.IsOnline)
                                {
                                    _fileManagementObject.FindClose();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // Storing the exception lets callers see the failure; the results gathered so far
                // are still published unless cancelled.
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
            // Count and cancel flag are reset so the worker can be run again with the same
            // instance.
            FileCount = 0;
            this.IsCancel = false;
            // A cancelled search leaves the view model's previous result in place.
            if (!e.Cancelled)
            {
                ViewModel.SetFileSearchResult(SearchFileNames);
            }
        }

        /// <summary>
        /// To get search result of dat files
        /// </summary>
        /// <returns>list of search file</returns>
        public List<FileParameters> GetSearchFileDetails()
        {
            // Returns the live list, which keeps growing while a search is running.
            return SearchFileNames;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoWork -= new DoWorkEventHandler(Do_Work);
                ProgressChanged -= new ProgressChangedEventHandler(Progress_Changed);
                RunWorkerCompleted -= new RunWorkerCompletedEventHandler(RunWorker_Completed);
                if (_fileManagementObject != null) 
                {
                    _fileManagementObject.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
