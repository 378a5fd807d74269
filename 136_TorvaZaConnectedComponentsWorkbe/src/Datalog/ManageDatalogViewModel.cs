namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Datalog
{
    using DeviceConfigurationPresenterInterface.Helpers;
    using Helpers;
    using InfoModelBase;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.Micro800Controller;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.ShellInterop;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// ViewModel for Datalog
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "BackgroundWorker are disposed when they are completed")]
    public class ManageDatalogViewModel : ManageFactoryViewModel
    {
        /// <summary>
        /// BackgroundWorker to Upload files 
        /// </summary>
        private BackgroundWorker uploadFileWorker;

        /// <summary>
        /// BackgroundWorker to Delete files 
        /// </summary>
        private BackgroundWorker deleteFileWorker;

        /// <summary>
        /// BackgroundWorker to get count of files for Search
        /// </summary>
        private BackgroundWorker fileCountWorker;

        /// <summary>
        /// Collection for holding all search results.
        /// </summary>
        private ObservableCollection<DLGRCPFileViewModel> SearchFileNames;

        /// <summary>
        /// Stores the file operation type
        /// </summary>
        private FileOperation _selectedFileOperation;

        /// <summary>
        /// Flag to control the visibility of Upload or Delete Progress bar, 
        /// based on operation started by user.
        /// </summary>
        private bool _isUploadorDeleteInProgress;

        /// <summary>
        /// Flag to track if atleast one Date is selected or not.
        /// </summary>
        private bool _isDatesSelected;

        /// <summary>
        /// Flag to control the visibility of failed files count
        /// to be uploaded or deleted, in CCW section.
        /// </summary>
        private bool _showResult;

        /// <summary>
        /// Flag to control visibility of Upload/Delete progress bar
        /// in the CCW section.
        /// </summary>
        private bool _showProgress;

        /// <summary>
        /// Upload/Delete Status message to the user.
        /// </summary>
        private string _uploadDeleteProgress = string.Empty;

        /// <summary>
        /// Progress bar color.
        /// </summary>
        private Brush color = Brushes.Green;

        /// <summary>
        /// Upload/Delete percentage value to be updated
        /// from background thread.
        /// </summary>
        private int _uploadPercentage;

        /// <summary>
        /// Total file count for the selected dates.
        /// Control to update the Upload/Delete button's enabled state
        /// based on selected dates file count.
        /// </summary>
        private int _fileCount;

        /// <summary>
        /// Cached value of 'Upload datalog files to the project' from settings
        /// </summary>
        private bool _uploadDatalogFilesToProject = AppRegUtils.UploadDatalogFilesToProject;

        /// <summary>
        /// Cached value of 'Datalog files folder hierarchical structure' from settings
        /// </summary>
        private AppRegUtils.DatalogHierarchyStructurePreference _datalogFolderHierarchy = AppRegUtils.DatalogFolderHierarchyStructure;

        /// <summary>
        /// Cached value of 'Datalog files folder path' from settings.
        /// </summary>
        private string _datalogFolderPath = AppRegUtils.DatalogFolderPath;
        
        /// <summary>
        /// Datalog header file name field
        /// </summary>
        private readonly string Datalog_Header_File = "data_log_header.txt";

        /// <summary>
        /// Default Constructor for Design time.
        /// </summary>
        public ManageDatalogViewModel()
        {
            // Both constructors subscribe to the memory module change; CleanUp unsubscribes.
            this.InitializeCommands();
            this.IsMemoryModuleObjectChanged += OnMemoryModuleObjectChanged;
        }

        /// <summary>
        /// Constructor accepting the memory object
        /// to fetch the Datalog properties.
        /// </summary>
        /// <param name="memObj"></param>
        /// <param name="deviceInfo">device inf object</param>
        /// <param name="connectedController"> connector model object</param>
        public ManageDatalogViewModel(MemoryModule memObj, IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            this.InitializeCommands();
            // Assigned after the commands exist, so any handler fired by setting the memory module
            // finds the commands and the failed-files collection ready.
            MemoryModule = memObj;
            this.IsMemoryModuleObjectChanged += OnMemoryModuleObjectChanged;
        }

        /// <summary>
        /// Gets or sets Selected File Operation item(upload or delete)
        /// </summary>
        public FileOperation SelectedFileOperation
        {
            get { return this._selectedFileOperation; }
            set { this._selectedFileOperation = value; }
        }

        /// <summary>
        /// Returns all available fileoperation type values.
        /// </summary>
        public IEnumerable<FileOperation> FileOperationTypeValues
        {
            get
            {
                return Enum.GetValues(typeof(FileOperation)).Cast<FileOperation>();
            }
        }

        /// <summary>
        /// Returns the path of folder where all Datalog files are downloaded to and uploaded from.
        /// </summary>
        public string DefaultDatalogFolderPath
        {
            get
            {
                // When uploading to the project, the folder is a DATALOG subfolder of the solution
                // directory, ending in a separator; otherwise it is the folder path cached from
                // settings at construction.
                if (this._uploadDatalogFilesToProject)
                {
                    // Path.Combine with a single argument returns it unchanged, so the separators
                    // are joined here by concatenation; for example, a solution folder of C:\Proj
                    // gives C:\Proj\DATALOG\.
                    return Path.Combine(
                                       CCWUtilities.SolutionItemsUtil.GetSolutionDirectory()
                                       + Path.DirectorySeparatorChar
                                       + @"DATALOG" + Path.DirectorySeparatorChar);
                }

                return this._datalogFolderPath;
            }
        }
        
        /// <summary>
        /// Gets the hierarchy that needs to be followed while 
        /// up/downloading datalog files.
        /// </summary>
        public AppRegUtils.DatalogHierarchyStructurePreference DatalogFolderHierarchy
        {
            get 
            { 
                return this._datalogFolderHierarchy;
            }
        }
 
        /// <summary>
        /// Get or set the Upload or delete progess flag.
        /// </summary>
        public bool IsUploadOrDeleteInProgress
        {
            get
            {
                return this._isUploadorDeleteInProgress;
            }

            set
            {
                this._isUploadorDeleteInProgress = value;
                this.NotifyPropertyChanged("IsUploadOrDeleteInProgress");
            }
        }

        /// <summary>
        /// Get or set the selected date flag.
        /// </summary>
        public bool IsDatesSelected
        {
            get
            {
                return this._isDatesSelected;
            }

            set
            {
                this._isDatesSelected = value;
                this.NotifyPropertyChanged("IsDatesSelected");
            }
        }

        /// <summary>
        /// Control to show the Failed files progress bar in CCW section.
        /// </summary>
        public bool ShowResult
        {
            get
            {
                return this._showResult;
            }

            set
            {
                this._showResult = value;
                this.NotifyPropertyChanged("ShowResult");
            }
        }

        /// <summary>
        /// Status message for upload and delete operations.
        /// </summary>
        public string UploadDeleteProgress
        {
            set
            {
                this._uploadDeleteProgress = value;
                this.NotifyPropertyChanged("UploadDeleteProgress");
            }

            get
            {
                return this._uploadDeleteProgress;
            }
        }

        /// <summary>
        /// Get or set the flag for progressbar visibility in CCW section.
        /// </summary>
        public bool ShowProgress
        {
            get
            {
                return this._showProgress;
            }

            set
            {
                this._showProgress = value;
                this.NotifyPropertyChanged("ShowProgress");
            }
        }

        /// <summary>
        /// Property to show Upload/Delete progress percentage.
        /// </summary>
        public int UploadPercentage
        {
            get
            {
                return this._uploadPercentage;
            }

            set
            {
                this._uploadPercentage = value;
                this.NotifyPropertyChanged("UploadPercentage");
            }
        }

        /// <summary>
        /// Get or set the File search count, Upload/Delete buttons
        /// enabled status is dependent on this count
        /// </summary>
        public int SearchFileCount
        {
            get
            {
                return this._fileCount;
            }

            set
            {
                this._fileCount = value;
                this.NotifyPropertyChanged("SearchFileCount");
            }
        }

        /// <summary>
        /// Color of the up/delete operations progress bar.
        /// </summary>
        public Brush PBarColorBrush
        {
            set
            {
                this.color = value;
                this.NotifyPropertyChanged("PBarColorBrush");
            }
            get
            {
                return this.color;
            }
        }

        /// <summary>
        /// Property to get the Selected dates.
        /// </summary>
        public SelectedDatesCollection SelectedDates { get; set; }

        /// <summary>
        /// Property to hold Upload failed file details.
        /// </summary>
        public ObservableCollection<FileParameters> UploadFailedFileNames { get; set; }

        /// <summary>
        /// Delete Command
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Upload Command
        /// </summary>
        public ICommand UploadCommand { get; set; }

        /// <summary>
        /// Cancel Upload Command
        /// </summary>
        public ICommand CancelUploadCommand { get; set; }

        /// <summary>
        /// Cancel Delete Command
        /// </summary>
        public ICommand CancelDeleteCommand { get; set; }

        /// <summary>
        /// Cancel Search Command
        /// </summary>
        public ICommand CancelSearchCommand { get; set; }

        /// <summary>
        /// Memory Module Command
        /// </summary>
        public ICommand MemoryModuleCommand { get; set; }

        #region Event handlers

        /// <summary>
        /// Handler called when the memory Object (Memory card/ network card) is changed.
        /// </summary>
        /// <param name="sender">Current object which has triggered the method.</param>
        /// <param name="e">Event arguements</param>
        private void OnMemoryModuleObjectChanged(object sender, EventArgs e)
        {
            // Fix for a Server issue due to the change notification is returned on a background thread
            // In this case the UI response is updated on the UI thread.
            Application.Current.Dispatcher.Invoke(
               System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
                 delegate()
                 {
                     // Only card removal is handled: the search result is cleared so that Upload
                     // and Delete lose the files they would act on, while card insertion waits for
                     // a new date selection.
                     if (!IsMemoryCardPresent)
                     {
                         this.ShowProgress = false;
                         this.SetFileSearchResult(null);
                     }
                 }));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Initializes all supported commands.
        /// </summary>
        private void InitializeCommands()
        {
            this.UploadCommand = new UploadCommand(this);
            this.DeleteCommand = new DeleteCommand(this);
            this.CancelUploadCommand = new CancelUploadCommand(this);
            this.MemoryModuleCommand = new MemoryModuleCommand(this);
            this.CancelDeleteCommand = new CancelDeleteCommand(this);
            this.CancelSearchCommand = new CancelSearchCommand(this);
            this.InitializeFailedFilesCollection();
        }

        /// <summary>
        /// Initializes all collection controls.
        /// </summary>
        private void InitializeFailedFilesCollection()
        {
            this.UploadFailedFileNames = new ObservableCollection<FileParameters>();
            this.UploadFailedFileNames.CollectionChanged += this.UploadFailedFileNames_CollectionChanged;
            this.NotifyPropertyChanged("UploadFailedFileNames");
        }
        
        /// <summary>
        /// Call back to handle collection changed event
        /// </summary>
        /// <param name="sender">object initiating the event</param>
        /// <param name="e">Details of e</param>
        private void UploadFailedFileNames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged("UploadFailedFileNames");
        }

        /// <summary>
        /// Set busy state of the application
        /// </summary>
        /// <param name="busy">busy state</param>
        private void SetBusyState(bool busy)
        {
            // Passing null to OverrideCursor restores normal cursor handling rather than forcing
            // the default arrow.
            Mouse.OverrideCursor = busy ? Cursors.AppStarting : null;
        }

        /// <summary>
        /// Sets the upload or delete operation progress and result
        /// flags to control the visibility of the Progress bar.
        /// </summary>
        /// <param name="flag"></param>
        private void SetProgressStatus(bool flag)
        {
            ShowProgress = flag;
            IsUploadOrDeleteInProgress = flag;
        }

        #endregion

        #region ManageFactoryViewModel Members

        /// <summary>
        /// Method removes the file from collection if its not used in delete operations.
        /// On uncheck, File count search value will be decremented by 1
        /// </summary>
        /// <param name="fp">File Parameters</param>
        public override void AddFileInDeleteCollection(DLGRCPFileViewModel fp)
        {
            fp.IsChecked = false;
            // Guards against dropping below zero when more files are unchecked than were counted.
            if (SearchFileCount > 0)
            {
                SearchFileCount--;
            }
        }

        /// <summary>
        /// Creates the data_log_header.txt file at the destination directory path
        /// </summary>
        /// <param name="DataLogFilePath">Path where the txt files(recipe and data log) are placed</param>
        public override void CreateHeaderFile(string DataLogFilePath)
        {
            // Does nothing when there is no device info or path, or when no datalog object is
            // found; no header file is written and no error is raised.
            if (DeviceInfoInstance != null && DataLogFilePath != null)
            {
                // 0xFFFF is passed through to FindObject as given, together with the datalog
                // configuration GUID.
                DatalogObject DlgObj =
                             DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_DatalogConfig, 0xFFFF) as
                             TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DatalogObject;
                if (DlgObj != null)
                {
                    DirectoryInfo directory = new DirectoryInfo(DataLogFilePath);
                    if (directory != null)
                    {
                        // Always writes the header under the fixed name data_log_header.txt inside
                        // the given folder, whatever the layout of the data files.
                        DlgObj.DLG_Manager.CreateHeaderFile(Path.Combine(directory.FullName, this.Datalog_Header_File));
                    }
                }
            }
        }

        /// <summary>
        /// Update the Progress bar based on number of files upload done so far.
        /// </summary>
        /// <param name="ProgressSoFar">Percentage of Upload done so far</param>
        public override void ReportProgress(int ProgressSoFar)
        {
            UploadPercentage = ProgressSoFar;
        }

        /// <summary>
        /// Report Upload or Delete status to user in CCW UI.
        /// </summary>
        /// <param name="uploadDeleteProgress">Upload or delete Status(Resource string)</param>
        /// <param name="IsOperationComplete">flag to decide if the operation is complete</param>
        /// <param name="currentTotalDeleteCount">file count pending for delete operations</param>
        public override void ReportStatus(
            string uploadDeleteProgress, 
            bool IsOperationComplete,
            int currentTotalDeleteCount)
        {
            UploadDeleteProgress = uploadDeleteProgress;
            // The in-progress flag is the inverse of completion; clearing it is one of the
            // conditions CanExecute needs before Upload and Delete become enabled again.
            IsUploadOrDeleteInProgress = !IsOperationComplete;
            
            if (IsOperationComplete)
            {
                // WPF re-queries CanExecute only on input events, so this call is needed to
                // refresh the buttons once a background operation ends.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Returns the File operation Selected by the User.
        /// <returns>Selected FileOperation</returns>
        /// </summary>
        public override DeviceConfigurationPresenterInterface.Helpers.FileOperation GetSelectedFileOperation()
        {
            return SelectedFileOperation;
        }

        /// <summary>
        /// Returns the Filenames that match the search criteria
        /// </summary>
        /// <returns>File paramters of all search results</returns>
        public override ObservableCollection<DLGRCPFileViewModel> GetFileSearchResult()
        {
            if (SearchFileNames != null)
            {
                // Returns a copy, so callers can change the returned list without altering the
                // stored search results.
                return SearchFileNames.ToObservableCollection();
            }

            return null;
        }

        /// <summary>
        /// Stores all files that satisfy the search result
        /// </summary>
        /// <param name="SearchfileResult">File paramters of all search results</param>
        public override void SetFileSearchResult(List<FileParameters> SearchfileResult)
        {
            // Added as a fix for Memory card removal while the files are searched
            // the operation did not resolve even after the card is inserted
            if (!IsMemoryCardPresent 
            && SearchfileResult != null)
            {
                SearchfileResult = null;
            }

            SearchFileNames = DLGRCPFileViewModel.ConstructFromFiles(SearchfileResult);
            // A null result, as passed on card removal, going offline or an empty selection, gives
            // a count of zero, which disables Upload and Delete.
            SearchFileCount = (SearchfileResult == null) ? 0 : SearchfileResult.Count;

            // Clearing both flags ends the search state that InitializeFileSearch set; CanExecute
            // requires both to be false before Upload or Delete is allowed.
            IsDatesSelected = false;
            IsUploadOrDeleteInProgress = false;

            SetBusyState(false);
            // The count and flags change without user input, so the command states must be
            // refreshed explicitly.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Sets the Field holding the count of Files that match search criteria
        /// </summary>
        /// <param name="count">Count of files.</param>
        public override void SetFileCount(int count)
        {
            SearchFileCount = count;
        }

        /// <summary>
        /// Add the failed file paramters collection to a class member
        /// of type ObservableCollection
        /// </summary>
        /// <param name="UploadFailedFileParam">File Parameters </param>
        public override void SetUploadFailedFileSearchResult(FileParameters UploadFailedFileParam)
        {
            // Fix for a Server issue due to the change notification is returned on a background thread
            // In this case the UI response is updated on the UI thread.
            Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                  delegate()
                  {
                      // The collection is bound to the UI, so it must be changed on the dispatcher
                      // thread; Invoke blocks the worker until the add is done.
                      UploadFailedFileNames.Add(UploadFailedFileParam);
                  }));
        }

        /// <summary>
        /// Sets the progress bar color based on the operation status.
        /// </summary>
        /// <param name="Color">Color to be set</param>
        public override void SetProgressBarColor(Brush Color)
        {
            Application.Current.Dispatcher.Invoke(
              System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
                delegate()
                {
                    this.PBarColorBrush = Color;
                }));
        }

        /// <summary>
        /// Call back to handle is Online property change
        /// </summary>
        /// <param name="sender">Object Instance</param>
        /// <param name="e">Even Argument</param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            // Fix for a Server issue due to the change notification is returned on a background thread
            // In this case the UI response is updated on the UI thread.
            Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        // Runs the base handler on the UI thread too, so that IsOnline is up to
                        // date before it is checked below.
                        base.ControllerIsOnlineChanged(sender, e);

                        if (!IsOnline)
                        {
                            // Going offline clears the results before the workers are disposed, so
                            // the buttons are disabled at once.
                            this.SetFileSearchResult(null);
                            this.ShowProgress = false;
                            this.DisposeThreads();
                        }
                    }));
        }

        #endregion

        /// <summary>
        /// Selects and resets the Progress bar.
        /// Hence In SelectionChanges() Method updates the Search  Result and hence 
        /// count is zero when the user changes date selection and would be greater than 
        /// zero after Result is found.
        /// </summary>
        /// <param name="sender">object for which the changed is required</param>
        public void SelectionChanges(object sender)
        {
            // Any other sender type is ignored, leaving the current selection and search results
            // unchanged.
            if (sender != null && sender is SelectedDatesCollection)
            {
                try
                {
                    // The busy cursor is cleared in SetFileSearchResult, either directly in the
                    // else branch or when the count worker reports back.
                    this.SetBusyState(true);
                    this.SelectedDates = sender as SelectedDatesCollection;

                    if (IsMemoryCardPresent
                     && this.SelectedDates.Count() > 0)
                    {
                        // While a get File Count thread is already in operation cancel
                        // the thread before starting new search.
                        if (fileCountWorker != null
                        && fileCountWorker.IsBusy)
                        {
                            // CancelSearch publishes the cancelled worker's partial results; the
                            // search started below then resets them through InitializeFileSearch.
                            CancelSearch();
                            // Dropping the reference keeps a later cancel from reaching the old
                            // worker while it winds down.
                            fileCountWorker = null;
                        }

                        InitializeFileSearch();
                        // Counts only .txt files on the card for the selected dates.
                        fileCountWorker = new FileCountBackgroundWorker(this, SelectedDates, "*.txt");
                        fileCountWorker.RunWorkerAsync();
                    }
                    else
                    {
                        this.SetFileSearchResult(null);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the busy cursor set above may stay on after a
                    // failure.
                    Logger.Error("Error in getting file count: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Initializes the File Search operations.
        /// </summary>
        private void InitializeFileSearch()
        {
            // Resets the progress display first, then marks a search as running: IsDatesSelected
            // and the in-progress flag stay true until results arrive, keeping Upload and Delete
            // disabled meanwhile.
            this.SetProgressStatus(false);

            this.ShowResult = true;
            this.SearchFileCount = 0;
            this.IsDatesSelected = true;
            this.IsUploadOrDeleteInProgress = true;
            // Failures from an earlier upload or delete are cleared so that they do not show
            // against a new search.
            UploadFailedFileNames.Clear();
        }

        /// <summary>
        /// Disposes the threads before application closes.
        /// </summary>
        private void DisposeThreads()
        {
            if (uploadFileWorker != null)
            {
                uploadFileWorker.Dispose();
            }

            if (deleteFileWorker != null)
            {
                deleteFileWorker.Dispose();
            }

            if (fileCountWorker != null)
            {
                fileCountWorker.Dispose();
            }

            // The fields are cleared even when they were already null, so a later operation always
            // creates a fresh worker.
            uploadFileWorker = null;
            deleteFileWorker = null;
            fileCountWorker = null;
        }

        /// <summary>
        /// Uploads all selected Datalog files
        /// </summary>
        public override void UploadFiles()
        {
            this.UploadFailedFileNames.Clear();
            // Green is restored before each run, since an earlier operation may have set another
            // color through SetProgressBarColor.
            PBarColorBrush = Brushes.Green;
            if (IsMemoryCardPresent)
            {
                SetProgressStatus(true);
                // A finished worker is replaced rather than reused, because RunWorkerAsync cannot
                // be called again while a worker is busy, and a new worker is given the current
                // folder and hierarchy settings.
                if (this.uploadFileWorker != null)
                {
                    this.uploadFileWorker.Dispose();
                    this.uploadFileWorker = null;
                }

                // The folder path and hierarchy are read once here, so changes made in settings
                // during the upload do not affect it.
                this.uploadFileWorker = new UploadBackgroundWorker(
                                                                this,
                                                                this.DefaultDatalogFolderPath,
                                                                Upload.Datalog,
                                                                this.DatalogFolderHierarchy);
                this.uploadFileWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Deletes all selected Datalog Files
        /// </summary>
        public override void DeleteFiles()
        {
            // Unlike upload, delete does not clear UploadFailedFileNames, so failures listed
            // earlier stay in the list.
            this.PBarColorBrush = Brushes.Green;
            if (IsMemoryCardPresent)
            {
                SetProgressStatus(true);
                if (deleteFileWorker != null)
                {
                    this.deleteFileWorker.Dispose();
                    this.deleteFileWorker = null;
                }

                this.deleteFileWorker = new DeleteBackgroundWorker(this);
                this.deleteFileWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Cancels the Upload operations.
        /// </summary>
        public override void CancelUpload()
        {
            if (this.uploadFileWorker != null
                && this.uploadFileWorker.IsBusy)
            {
                // CancelAsync only asks the worker to stop; it may still report a few more files,
                // while the UI shows the operation as ended right away.
                this.uploadFileWorker.CancelAsync();
            }

            this.SetProgressStatus(false);
        }

        /// <summary>
        /// Cancels the Delete operations.
        /// </summary>
        public override void CancelDelete()
        {
            if (this.deleteFileWorker != null
                && this.deleteFileWorker.IsBusy)
            {
                this.deleteFileWorker.CancelAsync();
            }

            this.SetProgressStatus(false);
        }

        /// <summary>
        /// Cancels the Search operations.
        /// </summary>
        public override void CancelSearch()
        {
            if (this.fileCountWorker != null
                && this.fileCountWorker.IsBusy)
            {
                ((FileCountBackgroundWorker)this.fileCountWorker).IsCancel = true;
                this.SetFileSearchResult(((FileCountBackgroundWorker)this.fileCountWorker).GetSearchFileDetails());
            }
        }

        /// <summary>
        /// Determines if Upload, Delete,Md Card status 
        /// and cancel commands can be executed
        /// </summary>
        /// <param name="command">Command to be executed</param>
        /// <returns>Enable state of button</returns>
        public override bool CanExecute(ICommand command)
        {
            if ((command is UploadCommand)
                || (command is DeleteCommand))
            {
                // Upload and Delete need all four: online, no operation running, no search
                // pending, and at least one file found.
                return IsOnline
                && !IsUploadOrDeleteInProgress
                && !IsDatesSelected
                && SearchFileCount > 0;
            }
            else if ((command is CancelUploadCommand)
            || (command is CancelDeleteCommand)
            || (command is CancelSearchCommand))
            {
                // Cancel commands are always enabled; each cancel method checks for itself whether
                // a worker is running.
                return true;
            }
            else if (command is MemoryModuleCommand)
            {
                return IsOnline;
            }

            return false;
        }

        /// <summary>
        /// Cleanup the dispose the managed objects
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                this.DisposeThreads();
                // Removing a handler that was never added has no effect, so this is harmless even
                // when no handler was added.
                this.IsMemoryModuleObjectChanged -= this.OnMemoryModuleObjectChanged;
            }
            catch (Exception ex)
            {
                Logger.Error("Error in cleaning up ManageDatalogViewModel class: " + ex.Message);
            }
            finally
            {
                // Base cleanup runs even if disposing the workers throws.
                base.CleanUp();
            }
        }
    }
}
