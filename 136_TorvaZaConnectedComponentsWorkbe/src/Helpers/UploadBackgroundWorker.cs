namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Linq;
    using System.Windows.Media;
    using SELDALOR.Logger;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using SELDALOR.ShellInterop;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// This class is responsible for the upload background worker
    /// </summary>
    public class UploadBackgroundWorker : BackgroundWorker, IDisposable
    {
        /// <summary>
        /// reference of ManageFactoryViewModel class
        /// </summary>
        private ManageFactoryViewModel ViewModel;

        /// <summary>
        /// To maintain current upload file count
        /// </summary>
        private int CurrentUploadFileCount;

        /// <summary>
        /// To maintain total upload file count
        /// </summary>
        private int TotalUploadFileCount;

        /// <summary>
        /// To show message for current upload and delete
        /// </summary>
        private string UploadDeleteProgress;

        /// <summary>
        /// To get selected file operation
        /// </summary>
        private FileOperation SelectedFileOperation;

        /// <summary>
        /// To store file destination path
        /// </summary>
        private string DestinationPath = string.Empty; 

        /// <summary>
        /// The Upload Configuration
        /// </summary>
        Upload UploadConfiguration;

        /// <summary>
        /// Header file path for datalog
        /// </summary>
        private string DatalogHeaderFilePath;

        /// <summary>
        /// Header file path for recipe
        /// </summary>
        private string RecipeHeaderFilePath;

        /// <summary>
        /// Datalog Hierarchy Preference
        /// </summary>
        private AppRegUtils.DatalogHierarchyStructurePreference DatalogFolderHierarchy;

        /// <summary>
        /// Initialize logger and log file path
        /// </summary>
        private static CCWLogger logger;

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
        /// Initializes a new instance of the UploadBackgroundWorker class.
        /// </summary>
        /// <param name="vm">View model parameter</param>
        /// <param name="destinationPath">destination path for file upload</param>
        /// <param name="config">Upload configuration</param>
        /// <param name="folderHierarchy">Datalog folder hierarchy preference</param>
        public UploadBackgroundWorker(ManageFactoryViewModel vm, string destinationPath, Upload config, AppRegUtils.DatalogHierarchyStructurePreference folderHierarchy)
        {
            ViewModel = vm;
            // The overwrite, keep-both or skip choice is read once at construction, so later
            // changes in the view apply only to the next upload.
            SelectedFileOperation = ViewModel.GetSelectedFileOperation();
            DestinationPath = destinationPath;
            UploadConfiguration = config;
            DatalogFolderHierarchy = folderHierarchy;   
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            DoWork += new DoWorkEventHandler(Do_Work);
            ProgressChanged += new ProgressChangedEventHandler(Progress_Changed);
            RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorker_Completed);
        }

        /// <summary>
        /// To upload datalog files
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">DoWork Event Args</param>
        private void Do_Work(object sender, DoWorkEventArgs e)
        {
            var up_filelist = ViewModel.GetFileSearchResult();
            // Filled by CopyFile; when it equals the path-not-found code the file is recorded as
            // failed instead of saved.
            uint FileSize = 0;
            if (ViewModel.IsOnline && up_filelist != null)
            {
                try
                {
                    ReportProgress(0);
                    _fileManagementObject = new FileManagementObject(new TELVEVIO.Protocol.CIP.PipeTransportDriver());
                    _fileManagementObject.Mount();
                    CurrentUploadFileCount = 0;
                    TotalUploadFileCount = up_filelist.Where(x => x.IsChecked == true).ToList().Count;

                    foreach (var f in up_filelist.Where(x => x.IsChecked == true).ToList())
                    {
                        // Once cancelled or offline, each remaining file just sets Cancel, so the
                        // loop still iterates over the rest.
                        if (!CancellationPending && this.ViewModel.IsOnline)
                        {
                            Thread.CurrentThread.CurrentUICulture = ThreadCultureUtil.CurrentThreadCulture.GetCurrentUICultureInfo();
                            UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_UploadingMessage, CurrentUploadFileCount, TotalUploadFileCount);
                            ViewModel.ReportStatus(UploadDeleteProgress, false, 0);
                            byte[] fileData = _fileManagementObject.CopyFile(f.File, ref FileSize);
                            // The constant is held as a hexadecimal string, so it is parsed in
                            // base 16 before comparing with the returned size.
                            if (FileSize == (Convert.ToUInt32(TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP.DLGRCP_FileManagement.RecipeConstants.EISPATHNOTFOUND, 16)))
                            {
                                ViewModel.SetUploadFailedFileSearchResult(f.File);
                                // A missing file is not counted, so the completion message shows a
                                // partial upload.
                                continue;
                            }
                            else if (fileData != null)
                            {
                                // Files with null data are neither saved nor counted.
                                CopyOverFile(fileData, f.File);
                                CurrentUploadFileCount++;
                                // For example 5 of 6 files gives 500 / 6 = 83.3, truncated to 83.
                                int progress = (int)((double)(CurrentUploadFileCount * 100) / TotalUploadFileCount);
                                ReportProgress(progress);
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
                    Logger.Error(ex.Message);
                    e.Result = ex;
                    CancelAsync();
                }
            }
        }

        /// <summary>
        /// To report upload progress
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">ProgressChanged Event Args</param>
        private void Progress_Changed(object sender, ProgressChangedEventArgs e)
        {
            ViewModel.ReportProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// To handle upload files complete
        /// </summary>
        /// <param name="sender">Object of source</param>
        /// <param name="e">RunWorker Completed Event Args</param>
        private void RunWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_OperationCancelled, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_UploadButtonCaption);
            }
            else if (e.Result != null || e.Error != null)
            {
                UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_Unsuccessful, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_UploadButtonCaption);
                ViewModel.SetProgressBarColor(Brushes.Red);
            }

            // Everything completed normally
            else if (!e.Cancelled)
            {
                if (CurrentUploadFileCount < TotalUploadFileCount)
                {
                    UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageLog_PartialUpload, CurrentUploadFileCount, TotalUploadFileCount);
                    ViewModel.SetProgressBarColor(Brushes.Red);
                }
                else
                {
                    UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_Successful, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_UploadButtonCaption);
                }
                // The header file is written only when no error or cancel occurred, including
                // partial uploads.
                ViewModel.CreateHeaderFile(DestinationPath);
            }

            ViewModel.ReportStatus(UploadDeleteProgress, true, 0);
            base.Dispose();
        }

        /// <summary>
        /// To copy upload file with overwrite file, preserve both files(create new file) and skip file
        /// </summary>
        /// <param name="data">data part of file data</param>
        /// <param name="fp">file parameters</param>
        private void CopyOverFile(byte[] data, FileParameters fp)
        {
            string fileName = GetDestinationPath(fp);
            FileInfo f = new FileInfo(fileName);
            // Creates any missing nested folders first; it does nothing if they exist.
            f.Directory.Create();
            switch (SelectedFileOperation)
            {
                case FileOperation.OverwriteFile:
                    File.WriteAllBytes(fileName, data);
                    break;
                case FileOperation.PreserveBothFile:
                    if (File.Exists(fileName))
                    {
                        // An existing file keeps its name and the new copy gets a time suffix; two
                        // uploads of one name in the same second give the same suffix and the
                        // second overwrites the first.
                        File.WriteAllBytes(AppendTimeStamp(fileName), data);
                    }
                    else
                    {
                        File.WriteAllBytes(fileName, data);
                    }
                    break;
                // Skip writes only when no file of that name exists yet.
                case FileOperation.SkipFile:
                    if(!File.Exists(fileName)) 
                    {
                        File.WriteAllBytes(fileName, data);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// To get destination file path
        /// </summary>
        /// <param name="fp">file parameters</param>
        /// <returns>path of destination file</returns>
        private string GetDestinationPath(FileParameters fp)
        {
            if (Upload.Recipe == UploadConfiguration)
            {
                // Recipe files are saved as destination\parent folder\file name, and the path is
                // kept for the header file.
                RecipeHeaderFilePath = Path.Combine(this.DestinationPath, fp.ParentDirectoryName, Path.GetFileName(fp.FileName));
                return RecipeHeaderFilePath;
            }
            else
            {
                if (DatalogFolderHierarchy == AppRegUtils.DatalogHierarchyStructurePreference.NESTED)
                {
                    // Nested layout gives, for example, destination\2023\04\09\Grp01\file, with
                    // month and day padded to two digits.
                    DatalogHeaderFilePath = Path.Combine(this.DestinationPath, fp.Year.ToString() + Path.DirectorySeparatorChar + fp.Month.ToString("00") + Path.DirectorySeparatorChar + fp.Day.ToString("00"), fp.ParentDirectoryName, Path.GetFileName(fp.FileName));
                }
                else
                {
                    // Flat layout puts every file in the destination folder, as
                    // 2023_04_09_Grp01_file, so names stay unique across dates and groups.
                    DatalogHeaderFilePath = Path.Combine(this.DestinationPath, fp.Year + "_" + fp.Month.ToString("00") + "_" + fp.Day.ToString("00") + "_" + fp.ParentDirectoryName + "_" + Path.GetFileName(fp.FileName));
                }
 
                return DatalogHeaderFilePath;
            }
        }

        /// <summary>
        /// To rename file with current date time format
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <returns>new file name generated for same file</returns>
        private string AppendTimeStamp(string fileName)
        {
            // For example log.dat saved at 14:05:09 becomes log_140509.dat in the same folder.
            string path = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_" + DateTime.Now.ToString("HHmmss") + Path.GetExtension(fileName));
            return path;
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
