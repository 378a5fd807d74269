using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Micro800CommWrapper = Micro800CommunicationWrapper;
using System.IO;
using System.Collections.ObjectModel;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Linq;
using SELDALOR.Micro800Controller;
using SELDALOR.ShellInterop;
using BRIROTO.Comm;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.UI.Framework;
using System.Diagnostics.CodeAnalysis;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Recipe
{
    /// <summary>
    /// View model for the recipe tab: runs search, upload, delete and download on separate
    /// background workers and keeps the UI state, progress and search list in step with them.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "BackgroundWorker are disposed when they are completed")]
    public class ManageRecipeViewModel : ManageFactoryViewModel
    {

        #region Private member varaibles

        /// <summary>
        /// The Background worker object for handling all upload command
        /// </summary>
        private BackgroundWorker uploadFileWorker;
        /// <summary>
        /// The Background worker object for handling all delete command
        /// </summary>
        private BackgroundWorker deleteFileWorker;
        /// <summary>
        /// The Background worker object for handling all download command
        /// </summary>
        private BackgroundWorker downloadFileWorker;
        /// <summary>
        /// The Background worker object for getting files count
        /// </summary>
        private BackgroundWorker fileCountWorker;
        /// <summary>
        /// Total files deleted. It is used to maintain the same sequence of files in deleted state
        /// i.e. no interruption from new sequence
        /// </summary>
        private List<DLGRCPFileViewModel> DeletedFiles;

        /// <summary>
        /// The selected file operation which is pushed to the UI to show what would be the active file operation
        /// </summary>
        private FileOperation _selectedFileOperation;

        /// <summary>
        /// Flag maintained to determine if any operation like upload or delete is in progress
        /// To enable and disable buttons during particular operation
        /// </summary>
        private bool _isUploadorDeleteInProgress = false;

        private bool _isRecipeSearchInProgress = false;
        /// <summary>
        /// Flag maintained to determine if any recipe folder selected
        /// </summary>
        private bool _isRecipeSelected = false;

        private bool _isValidRecipesSelected = false;

        private bool _showProgress = false;

        private int _uploadPercentage = 0;

        private int _fileCount = 0;

        private bool _isRecipeChecked = false;

        /// <summary>
        /// Get the currently selected file operation
        /// </summary>
        /// <returns></returns>
        public override FileOperation GetSelectedFileOperation()
        {
            return _selectedFileOperation;
        }

        public FileOperation SelectedFileOperation
        {
            get { return _selectedFileOperation; }
            set
            {
                _selectedFileOperation = value;
            }
        }
        #endregion

        #region Public members

        /// <summary>
        /// This collection represents file search result containing Name, Size and check box to select file 
        /// for complete operation. This collection is responsible to show data on UI 
        /// </summary>
        public ObservableCollection<DLGRCPFileViewModel> SearchFileNames { get; set; }

        private bool _uploadRecipeFilesToProject = AppRegUtils.UploadRecipeFilesToProject;

        private string _recipeFolderPath = AppRegUtils.RecipeFolderPath;

        private readonly string Recipe_Header_File = "recipe_header.txt";

        private string _uploadDeleteProgress = string.Empty;

        private string _recipeFolderToDownload = string.Empty;

        private Brush color = Brushes.Green;

        /// <summary>
        /// Gets the selected file operations.
        /// </summary>
        /// <value>
        /// The selected file operation.
        /// </value>
        public IEnumerable<FileOperation> FileOperationTypeValues
        {
            get { return Enum.GetValues(typeof(FileOperation)).Cast<FileOperation>(); }
        }
        /// <summary>
        /// Gets the default recipe folder path.
        /// </summary>
        /// <value>
        /// The default recipe folder path.
        /// </value>
        public string DefaultRecipeFolderPath
        {
            get
            {
                // Uploading to the project places recipes in a RECIPE folder beside the solution;
                // otherwise the folder from the application settings is used.
                return _uploadRecipeFilesToProject ? Path.Combine(SolutionItemsUtil.GetSolutionDirectory(), "RECIPE") : _recipeFolderPath;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is op in progress.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is op in progress; otherwise, <c>false</c>.
        /// </value>
        public bool IsUploadOrDeleteInProgress
        {
            get { return _isUploadorDeleteInProgress; }
            set
            {
                _isUploadorDeleteInProgress = value;
                this.NotifyPropertyChanged("IsUploadOrDeleteInProgress");
            }
        }

        /// <summary>
        /// Get or set the recipe search progress flag
        /// </summary>
        public bool IsRecipeSearchInProgress
        {
            get { return _isRecipeSearchInProgress; }
            set { _isRecipeSearchInProgress = value; NotifyPropertyChanged("IsRecipeSearchInProgress"); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether a recipe has been selected
        /// </summary>
        /// <value>
        ///  <c>true</c> if a recipe has been selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsRecipeSelected
        {
            get { return _isRecipeSelected; }
            set { _isRecipeSelected = value; NotifyPropertyChanged("IsRecipeSelected"); }
        }
        /// <summary>
        /// Returns true if valid folders are selected
        /// </summary>
        public bool IsValidRecipesSelected
        {
            get { return _isValidRecipesSelected; }
            set { _isValidRecipesSelected = value; NotifyPropertyChanged("IsValidRecipesSelected"); }
        }
        /// <summary>
        /// Gets or sets the progress status text of the current operation
        /// </summary>
        /// <value> Status text of progress</value>
        public string UploadDeleteProgress
        {
            get { return _uploadDeleteProgress; }
            set { _uploadDeleteProgress = value; this.NotifyPropertyChanged("UploadDeleteProgress"); }
        }
        /// <summary>
        /// To display or hide the file operation section -LIST,UPLOAD AND DELETE
        /// </summary>
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { _showProgress = value; this.NotifyPropertyChanged("ShowProgress"); }
        }
        /// <summary>
        /// Upload percentage so far
        /// </summary>
        public int UploadPercentage
        {
            get { return _uploadPercentage; }
            set { _uploadPercentage = value; this.NotifyPropertyChanged("UploadPercentage"); }
        }
        /// <summary>
        /// Get or set the search names count
        /// </summary>
        public int SearchFileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; NotifyPropertyChanged("SearchFileCount"); }
        }
        /// <summary>
        /// Gets or sets whether recipe files are searched on the memory card
        /// </summary>
        public bool IsRecipeChecked
        {
            get { return _isRecipeChecked; }
            set
            {
                _isRecipeChecked = value;
                NotifyPropertyChanged("IsRecipeChecked");
            }
        }
        /// <summary>
        /// Represents the Recipe folder to download from controller
        /// </summary>
        public string RecipeFolderToDownload
        {
            get { return _recipeFolderToDownload; }
            // Setting a folder rebuilds the search list from it before the change is announced, so
            // bindings see the new list and count.
            set
            {
                _recipeFolderToDownload = value;
                this.ValidateRecipeFolder();
                NotifyPropertyChanged("RecipeFolderToDownload");
            }
        }
        public Brush PBarColorBrush
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
                this.NotifyPropertyChanged("PBarColorBrush");
            }
        }

        #region Commands

        /// <summary>
        /// Get or set the Delete of the Command
        /// </summary>
        /// <value>The DeleteCommand</value>
        public ICommand DeleteCommand { get; set; }
        /// <summary>
        /// Get or set the Upload of the Command
        /// </summary>
        /// <value>The UploadCommand</value>
        public ICommand UploadCommand { get; set; }
        /// <summary>
        /// Get or set the Cancel upload of the Command
        /// </summary>
        /// <value>The CancelUploadCommand</value>
        public ICommand CancelUploadCommand { get; set; }
        /// <summary>
        /// Get or set the Cancel delete of the Command
        /// </summary>
        /// <value>The CancelDeleteCommand</value>
        public ICommand CancelDeleteCommand { get; set; }
        /// <summary>
        /// Get or set the Download of the Command
        /// </summary>
        /// <value>The DownloadCommand</value>
        public ICommand DownloadCommand { get; set; }
        /// <summary>
        /// Get or set the Cancel download of the Command
        /// </summary>
        /// <value>The CancelDownloadCommand</value>
        public ICommand CancelDownloadCommand { get; set; }
        /// <summary>
        /// Get or set the Cancel search of the Command
        /// </summary>
        /// <value>The CancelSearchCommand</value>
        public ICommand CancelSearchCommand { get; set; }
        /// <summary>
        /// Get or set the Memory Module of the Command
        /// </summary>
        /// <value>The MemoryModuleCommand</value>
        public ICommand MemoryModuleCommand { get; set; }

        private RelayCommand _recipeCommand;

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// default recipe constructor
        /// </summary>
        public ManageRecipeViewModel()
        {
            this.InitializeCommands();
            this.InitializeSearchCollection();
            this.IsMemoryModuleObjectChanged += new EventHandler(OnMemoryModuleObjectChanged);
        }
        /// <summary>
        /// Initializes a new instance of the ManageRecipe class.
        /// </summary>
        /// <param name="memObj"></param>
        /// <param name="deviceInfo"></param>
        /// <param name="connectedController"></param>
        public ManageRecipeViewModel(MemoryModule memObj, IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            this.InitializeCommands();
            this.MemoryModule = memObj;
            this.InitializeSearchCollection();
            this.IsMemoryModuleObjectChanged += new EventHandler(OnMemoryModuleObjectChanged);
        }
        #endregion

        /// <summary>
        /// Recipe Command
        /// </summary>
        public RelayCommand RecipeCommand
        {
            get
            {
                // Created on first use so that every binding shares one command instance.
                return _recipeCommand ?? (_recipeCommand = new RelayCommand(param => CommandWithAParameter(param), param => CanExecuteCommand(param)));
            }
        }


        /// <summary>
        /// Handles a change of the controller's online state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            // Online-state events can arrive on a non-UI thread, and the bound properties and
            // collection must be changed on the dispatcher.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, delegate ()
            {
                base.ControllerIsOnlineChanged(sender, e);

                // Going offline ends any running operation: flags are reset, the progress area is
                // hidden and all workers are disposed.
                if (!IsOnline)
                {
                    SetFileSearchResult(null);
                    ShowProgress = false;
                    DisposeThreads();
                }
            });
        }
        /// <summary>
        /// To update the progress bar color
        /// </summary>
        /// <param name="Color"></param>
        public override void SetProgressBarColor(Brush Color)
        {
            // Marshalled to the dispatcher because workers call this from their own threads.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, delegate () { this.PBarColorBrush = Color; });
        }
        /// <summary>
        /// This method creates a recipe_header file which stores recipe information in multiple block format
        /// </summary>
        /// <param name="RecipeHeaderFilePath"></param>
        public override void CreateHeaderFile(string RecipeHeaderFilePath)
        {
            if (DeviceInfoInstance != null && RecipeHeaderFilePath != null)
            {
                // 65535 is passed as given to FindObject; when no recipe object comes back, no
                // header file is written.
                RecipeObject recipeObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_RecipeConfig, 65535) as RecipeObject;
                if (recipeObject != null)
                {
                    DirectoryInfo destinationdir = new DirectoryInfo(RecipeHeaderFilePath);
                    if (destinationdir != null)
                    {
                        // The header file is always named recipe_header.txt inside the given
                        // folder.
                        recipeObject.RCP_Manager.CreateHeaderFile(Path.Combine(destinationdir.FullName, Recipe_Header_File));
                    }
                }
            }
        }

        /// <summary>
        /// To show progress bar progress so far
        /// This method is called from Upload Background Worker
        /// </summary>
        /// <param name="ProgressSoFar"></param>
        public override void ReportProgress(int ProgressSoFar)
        {
            UploadPercentage = ProgressSoFar;
        }

        /// <summary>
        /// To show where the upload or delete operation is in progress
        /// This method is called from Upload/ Delete Background Worker
        /// </summary>
        /// <param name="uploadDeleteProgress">Upload/Delete progress so far in the form of string</param>
        /// <param name="IsOperationComplete">
        /// This flag represents whether current operation is completed or not
        /// if operation is complete Upload/Delete button should be enabled 
        /// also CommandManager should be notified for RequerySuggested to change the state of the command,
        /// otherwise Upload/Delete button will not be enabled ever, again</param>
        /// <param name="currentTotalDeleteCount">
        /// This API is responsible for updating file count in case of delete operation
        /// Each time file count goes down with number of files deleted in current iteration
        /// </param>
        public override void ReportStatus(string uploadDeleteProgress, bool IsOperationComplete, int currentTotalDeleteCount)
        {
            UploadDeleteProgress = uploadDeleteProgress;
            // The busy flag is the inverse of completion, so Upload and Delete become available
            // again only on a completed report.
            IsUploadOrDeleteInProgress = !IsOperationComplete;

            if (IsOperationComplete)
            {
                //Due to involvement of background worker CommandManager have to 
                //be requeried; otherwise button will remain in a disabled state
                CommandManager.InvalidateRequerySuggested();

                //Remove from the search result after file(s) getting deleted
                if (DeletedFiles != null && DeletedFiles.Count > 0) //to handle exceptional case,
                {
                    //Could be concurrency issue too if during delete operation new file search happened
                    //then not only exception could arise during the enumeration as collections are modified but also
                    //this could happen that any file which is not supposed to be deleted could get deleted
                    //to mitigate this issue maintain a separate list of files and in one go delete all the files
                    //also very important to understand all these scenario happens inside dispatcher
                    foreach (DLGRCPFileViewModel fp in DeletedFiles)
                    {
                        SearchFileNames.Remove(fp);
                    }
                }
            }

            // A zero count is left alone, so it never turns negative; for example 10 listed files
            // with 3 deleted in this report leave 7.
            if (SearchFileCount != 0)
            {
                SearchFileCount = SearchFileCount - currentTotalDeleteCount;
            }
        }

        /// <summary>
        /// It provides the current file search result
        /// </summary>
        /// <returns>file search result in the form of observable collection of type DLGRCPFileViewModel</returns>
        public override ObservableCollection<DLGRCPFileViewModel> GetFileSearchResult()
        {
            return this.SearchFileNames;
        }

        /// <summary>
        /// Sets the result in Search list
        /// This API is responsible for setting UI settings needs to be done
        /// according to the current operation and result
        /// </summary>
        /// <param name="count">returns count of the files</param>
        /// <param name="fp">returns file parameter</param>
        public override void SetFileCountAndName(int count, FileParameters fp)
        {
            try
            {
                //Next few instructions come under UI portion which is responsible for populating search result in UI collection list
                //and file count of search result; as search name collection is a type of observable collection
                //so it is supposed to be dispatched from the UI dispatcher
                //Hence Application dispatcher.Invoke is added to dispatch following instruction
                //Exceptions like 'Calling thread cannot access this object because a different thread owns it' come
                //when these instructions do not run on UI dispatcher

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, delegate ()
                {
                    // Only the add is dispatched; the count below is read from the calling thread
                    // after Invoke returns.
                    SearchFileNames.Add(new DLGRCPFileViewModel(fp));
                });
                this.SearchFileCount = this.SearchFileNames.Count;
            }
            catch (Exception ex)
            {
                CCWViewModelBase.Logger.Error("Error in showing search result in ManageRecipeViewModel class: " + ex.Message);
            }
        }

        /// <summary>
        /// Called when a search has finished; resets the progress flags and the busy state
        /// </summary>
        /// <param name="SearchfileResult">search result containing all the files with its size and name</param>
        public override void SetFileSearchResult(List<FileParameters> SearchfileResult)
        {
            // The result list is not read here; search ends by clearing the busy flags and cursor
            // and requerying commands so buttons re-enable.
            this.IsUploadOrDeleteInProgress = false;
            this.IsRecipeSearchInProgress = false;
            this.SetBusyState(false);
            CommandManager.InvalidateRequerySuggested();
        }

        public void EndSession()
        {

        }
        /// <summary>
        /// This API is responsible for adding file in a collection maintained to store files removed from search result
        /// or file list.
        /// </summary>
        /// <param name="fp">this is a modified file parameters containing ONLY name and deleted other two none, it is being
        /// modified in the background worker but future development can be done to provide this also</param>
        public override void AddFileInDeleteCollection(DLGRCPFileViewModel fp)
        {
            // Created lazily in case a worker reports a deleted file before DeleteFiles has set up
            // the list.
            if (DeletedFiles == null)
                DeletedFiles = new List<DLGRCPFileViewModel>();

            DeletedFiles.Add(fp);
        }

        /// <summary>
        /// To upload selected files with SD Card
        /// </summary>
        public override void UploadFiles()
        {
            PBarColorBrush = Brushes.Green;
            if (IsMemoryCardPresent)
            {
                SetProgressStatus(true);
                // Any earlier upload worker is disposed before a new one is started, so only one
                // is referenced at a time.
                if (uploadFileWorker != null)
                {
                    uploadFileWorker.Dispose();
                    uploadFileWorker = null;
                }
                // Recipes use the default hierarchy preference; the target folder is read at start
                // time, so later setting changes do not affect a running upload.
                uploadFileWorker = new UploadBackgroundWorker(this, this.DefaultRecipeFolderPath, Upload.Recipe, default(AppRegUtils.DatalogHierarchyStructurePreference));
                uploadFileWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Deletes files from SD card dependent upon the search result or file list
        /// </summary>
        public override void DeleteFiles()
        {
            PBarColorBrush = Brushes.Green;
            // Cleared even if no card is present, so a stale list from an earlier delete is never
            // reused.
            DeletedFiles = new List<DLGRCPFileViewModel>();
            if (IsMemoryCardPresent)
            {
                SetProgressStatus(true);
                if (deleteFileWorker != null)
                {
                    deleteFileWorker.Dispose();
                    deleteFileWorker = null;
                }
                deleteFileWorker = new DeleteBackgroundWorker(this);
                deleteFileWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// To cancel upload operation during process
        /// </summary>
        public override void CancelUpload()
        {
            if (uploadFileWorker != null && uploadFileWorker.IsBusy)
            {
                uploadFileWorker.CancelAsync();
            }
            SetProgressStatus(false);
        }

        /// <summary>
        /// To cancel delete operation during process
        /// </summary>
        public override void CancelDelete()
        {
            if (deleteFileWorker != null && deleteFileWorker.IsBusy)
            {
                deleteFileWorker.CancelAsync();
            }
            SetProgressStatus(false);
        }
        /// <summary>
        /// To Download selected files to local folder
        /// </summary>
        public override void DownloadRecipes()
        {
            PBarColorBrush = Brushes.Green;
            if (IsMemoryCardPresent)
            {
                SetProgressStatus(true);
                // The previous download worker reference is replaced without being disposed.
                downloadFileWorker = new DownloadBackgroundWorker(this);
                downloadFileWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// To cancel download operation during process
        /// </summary>
        public override void CancelDownload()
        {
            if (downloadFileWorker != null && downloadFileWorker.IsBusy)
            {
                downloadFileWorker.CancelAsync();
            }
            SetProgressStatus(false);
        }
        /// <summary>
        /// To cancel search operation during process
        /// </summary>
        public override void CancelSearch()
        {
            // Search cancellation uses the worker's IsCancel flag rather than CancelAsync, and the
            // progress state is left unchanged.
            if (fileCountWorker != null && fileCountWorker.IsBusy)
            {
                (fileCountWorker as RecipeFileCountBackgroundWorker).IsCancel = true;
            }
        }

        public override bool CanExecute(ICommand command)
        {
            //disable the posibility of performing any operation if Controller is not online and no search
            //or file list has been done
            if ((command is UploadCommand) || (command is DeleteCommand))
            {
                if (IsOnline && !IsUploadOrDeleteInProgress && SearchFileNames != null)
                {
                    return SearchFileNames.Where(x => x.IsChecked == true).ToList().Count > 0;
                }
                return false;
            }
            else if ((command is CancelUploadCommand) || (command is CancelDeleteCommand) ||
                     (command is CancelDownloadCommand) || (command is CancelSearchCommand))
            {
                // Cancel commands are always available so a running operation can be stopped at
                // any time.
                return true;
            }
            else if (command is MemoryModuleCommand)
            {
                return IsOnline;
            }
            else if (command is DownloadCommand)
            {
                // Download additionally requires a folder that has passed validation.
                if (IsOnline && !IsUploadOrDeleteInProgress && IsValidRecipesSelected)
                {
                    return SearchFileNames.Where(x => x.IsChecked == true).ToList().Count > 0;
                }
                return false;
            }
            return false;
        }

        public override void CleanUp()
        {
            try
            {
                if (this.SearchFileNames != null)
                {
                    // Unsubscribed before workers are disposed so the collection no longer raises
                    // notifications for this view model; the base cleanup runs even if this fails.
                    this.SearchFileNames.CollectionChanged -= new NotifyCollectionChangedEventHandler(SearchFileNames_CollectionChanged);
                }
                DisposeThreads();
                this.IsMemoryModuleObjectChanged -= new EventHandler(OnMemoryModuleObjectChanged);
            }
            catch (Exception ex)
            {
                CCWViewModelBase.Logger.Error("Error in cleaning up ManageRecipeViewModel class: " + ex.Message);
            }
            finally
            {
                base.CleanUp();
            }
        }

        private void OnMemoryModuleObjectChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, delegate ()
            {
                // Card removal only matters when no card is present: flags are reset so the UI
                // does not stay busy.
                if (!IsMemoryCardPresent)
                {
                    this.ShowProgress = false;

                    // A list built from a local download folder does not depend on the card, so it
                    // is kept.
                    if (string.IsNullOrEmpty(RecipeFolderToDownload))
                        this.SearchFileNames.Clear();

                    this.SearchFileCount = this.SearchFileNames.Count;

                    this.IsUploadOrDeleteInProgress = false;
                    SetBusyState(false);
                    CommandManager.InvalidateRequerySuggested();
                }
            });
        }
        private bool CanExecuteCommand(object parameter)
        {
            return !this.IsUploadOrDeleteInProgress;
        }

        private void InitializeSearchCollection()
        {
            this.SearchFileNames = new ObservableCollection<DLGRCPFileViewModel>();
            this.SearchFileNames.CollectionChanged += SearchFileNames_CollectionChanged;
            this.NotifyPropertyChanged("SearchFileNames");
        }

        /// <summary>
        /// Validates selected recipe folder
        /// </summary>
        private void ValidateRecipeFolder()
        {
            try
            {
                SetBusyState(true);
                // A fresh collection is built each time, so results from a previous folder or
                // search are discarded.
                this.InitializeSearchCollection();
                if (Directory.Exists(this.RecipeFolderToDownload))
                {
                    // Only subfolders named after Recipes values are scanned, and only their
                    // top-level .txt files are listed.
                    foreach (Recipes folder in Enum.GetValues(typeof(Recipes)))
                    {

                        String currentRecipe = this.RecipeFolderToDownload + Path.DirectorySeparatorChar + folder;
                        if (Directory.Exists(currentRecipe))
                        {
                            string[] recipes = Directory.GetFiles(currentRecipe, "*.txt", SearchOption.TopDirectoryOnly);
                            if (recipes != null && recipes.Length > 0)
                            {
                                foreach (string file in recipes)
                                {
                                    // Local files are listed with size 0 and the current time as
                                    // they are added here.
                                    this.SearchFileNames.Add(new DLGRCPFileViewModel(new FileParameters(file, 0, DateTime.Now)));
                                }

                            }
                        }
                    }

                }
                this.IsValidRecipesSelected = true;
            }
            catch (Exception ex)
            {
                this.IsValidRecipesSelected = false;
                CCWViewModelBase.Logger.Error("Error in validating selected recipe folder: " + ex.Message);
            }
            finally
            {
                this.SearchFileCount = this.SearchFileNames.Count;
                // This overwrites the value set in the try or catch: the folder counts as valid
                // whenever the collection exists, even if the folder is missing or the scan
                // failed.
                this.IsValidRecipesSelected = this.SearchFileNames != null;
                SetBusyState(false);
            }
        }
        void SearchFileNames_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged("SearchFileNames");
        }

        /// <summary>
        /// Searches the memory card for the recipe's files, or removes the recipe's files from the search result.
        /// </summary>
        /// <param name="parameter">The recipe id.</param>
        private void CommandWithAParameter(object parameter)
        {
            // Each recipe toggle either starts a card search for that recipe or removes its files
            // from the list, depending on the checkbox state.
            this.IsRecipeSearchInProgress = false;
            string recipeID = Convert.ToString(parameter);
            if (this.IsRecipeChecked)
            {
                GetRecipeFileFromMemorycard(recipeID);
            }
            else
            {
                RemoveRecipesFromCollection(recipeID);
            }
            ShowProgress = false;
        }
        private void RemoveRecipesFromCollection(string recipeID)
        {
            if (this.SearchFileNames != null)
            {
                // Matching is a substring test on the path, so one id contained in another
                // recipe's path removes those files too; ToList avoids modifying the collection
                // while enumerating it.
                foreach (DLGRCPFileViewModel file in this.SearchFileNames.Where(x => x.File.Path.Contains(recipeID)).ToList())
                {
                    this.SearchFileNames.Remove(file);
                }
                this.SearchFileCount = this.SearchFileNames.Count;
            }
        }
        private void GetRecipeFileFromMemorycard(string recipeID)
        {
            if (recipeID != null)
            {
                try
                {
                    SetBusyState(true);
                    // A running search is only flagged to cancel and then dropped; it may still
                    // finish in the background while the new one starts.
                    if (fileCountWorker != null && fileCountWorker.IsBusy)
                    {
                        this.CancelSearch();
                        fileCountWorker = null;
                    }
                    fileCountWorker = new RecipeFileCountBackgroundWorker(this, "*.txt", recipeID);
                    fileCountWorker.RunWorkerAsync();
                    // These flags are set after the worker has started; the worker clears them
                    // through SetFileSearchResult when it finishes.
                    this.IsUploadOrDeleteInProgress = true;
                    this.IsRecipeSelected = true;
                    this.IsRecipeSearchInProgress = true;
                }
                catch (Exception ex)
                {
                    CCWViewModelBase.Logger.Error("Error in getting recipe files from memory card: " + ex.Message);
                }
                finally
                {
                    // The cursor is reset as soon as the worker starts, not when the search ends.
                    SetBusyState(false);
                }
            }
        }
        private void InitializeCommands()
        {
            this.UploadCommand = new UploadCommand(this);
            this.DeleteCommand = new DeleteCommand(this);
            this.CancelUploadCommand = new CancelUploadCommand(this);
            this.MemoryModuleCommand = new MemoryModuleCommand(this);
            this.CancelDeleteCommand = new CancelDeleteCommand(this);
            this.DownloadCommand = new DownloadCommand(this);
            this.CancelDownloadCommand = new CancelDownloadCommand(this);
            this.CancelSearchCommand = new CancelSearchCommand(this);

        }

        /// <summary>
        /// Sets the state of the progress bar and Progress button.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        private void SetProgressStatus(bool flag)
        {
            this.IsUploadOrDeleteInProgress = flag;
            this.ShowProgress = flag;
        }

        /// <summary>
        /// Sets the state of the busy.
        /// </summary>
        /// <param name="busy">if set to <c>true</c> [busy].</param>
        private void SetBusyState(bool busy)
        {
            // AppStarting shows that the app is working but still responsive; null returns control
            // of the cursor to the controls.
            Mouse.OverrideCursor = busy ? Cursors.AppStarting : null;
        }

        /// <summary>
        /// Disposes every worker and drops the references so that later operations create new ones.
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
            if (downloadFileWorker != null)
            {
                downloadFileWorker.Dispose();
            }
            if (fileCountWorker != null)
            {
                fileCountWorker.Dispose();
            }
            uploadFileWorker = null;
            deleteFileWorker = null;
            downloadFileWorker = null;
            fileCountWorker = null;
        }
    }
}
