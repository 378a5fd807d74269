using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using System.Windows.Forms;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ProjectArchive
{
    /// <summary>
    /// Represents an element of ViewModel class to support project archive/revision.
    /// </summary>
    public class ArchiveManagerViewModel : CCWViewModelBase
    {
        private RelayCommand _archiveProjectCommand;
        private ObservableCollection<RevisionInfo> _archiveList = new ObservableCollection<RevisionInfo>();
        private string _archiveDescription = string.Empty;
        private RevisionInfo _selectedArchive;
        private bool _invalidArchivePresent;
        private RelayCommand _deleteArchiveCommand;
        private RelayCommand _restoreArchiveCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveManagerViewModel"/> class.
        /// </summary>
        public ArchiveManagerViewModel()
        {
            // The list is filled at construction, so the window shows the existing revisions
            // before any command runs.
            LoadArchives();
        }

        /// <summary>
        /// Property to hold the description of project archive/revision.
        /// </summary>
        public string ArchiveDescription
        {
            get
            {
                return _archiveDescription;
            }

            set
            {
                // Comparing first means an unchanged value raises no PropertyChanged; a null value
                // throws here because Equals is called on the current text.
                if (!_archiveDescription.Equals(value))
                {
                    _archiveDescription = value;
                    OnPropertyChanged("ArchiveDescription");
                }
            }
        }

        /// <summary>
        /// Property to notify-command method which archive project.
        /// </summary>
        public RelayCommand ArchiveProjectCommand
        {
            get
            {
                // The command is created once on first access and reused, so bindings always see
                // the same instance.
                return _archiveProjectCommand ?? (_archiveProjectCommand = new RelayCommand((param) => ArchiveProject(), CanArchiveProjectCommandExecute));
            }
        }

        /// <summary>
        /// Method that archives project revision and store it in observable collection.
        /// </summary>
        private void ArchiveProject()
        {
            // Save config and solution files before archiving
            SolutionItemsUtil.SaveProject();
            // Trailing spaces are dropped from the stored description; leading spaces are kept.
            ProjectArchiveHelper.ArchiveProject(ArchiveDescription.TrimEnd());

            // Reloads and display the project archives
            LoadArchives();
            if (ArchiveList != null && ArchiveList.Count > 0)
            {
                // Selects the first entry after reload, so the newest revision is expected at
                // index zero of the loaded list.
                SelectedArchive = ArchiveList[0];
            }

            // resets on UI
            ArchiveDescription = string.Empty;
        }

        /// <summary>
        /// Method used to enable or disable Archive button
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Returns true or false</returns>
        private bool CanArchiveProjectCommandExecute(object parameter)
        {
            // Whitespace-only text counts as empty, so the Archive button stays disabled until
            // real text is typed.
            return !string.IsNullOrEmpty(ArchiveDescription.Trim());
        }

        /// <summary>
        /// Property to hold the list of project archives/revision.
        /// </summary>
        public ObservableCollection<RevisionInfo> ArchiveList
        {
            get
            {
                return _archiveList;
            }

            set
            {
                _archiveList = value;
                OnPropertyChanged("ArchiveList");
            }
        }

        /// <summary>
        /// Property to hold and check which archive is selected.
        /// </summary>
        public RevisionInfo SelectedArchive
        {
            get
            {
                return _selectedArchive;
            }

            set
            {
                _selectedArchive = value;
                if (_selectedArchive != null && _archiveList != null && _archiveList.Count > 0)
                {
                    // The index is remembered so that after a delete the entry now sitting in the
                    // same position can be selected.
                    SelectedArchiveIndex = _archiveList.IndexOf(_selectedArchive);
                }

                OnPropertyChanged("SelectedArchive");
            }
        }

        /// <summary>
        /// Gets or Sets the index of the selected archive in ArchiveList. 
        /// This will be used for selecting the project next to deleted project.
        /// </summary>
        private int SelectedArchiveIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Property to check whether the project has invalid archives.
        /// </summary>
        public bool InvalidArchivePresent
        {
            get
            {
                return _invalidArchivePresent;
            }

            set
            {
                _invalidArchivePresent = value;
                OnPropertyChanged("InvalidArchivePresent");
            }
        }

        /// <summary>
        /// Property to handle the delete command.
        /// </summary>
        public RelayCommand DeleteArchiveCommand
        {
            get
            {
                return _deleteArchiveCommand ?? (_deleteArchiveCommand = new RelayCommand((param) => DeleteSelectedArchive(), CanCommandExecute));
            }
        }

        /// <summary>
        /// Property to handle the go to command.
        /// </summary>
        public RelayCommand RestoreArchiveCommand
        {
            get
            {
                return _restoreArchiveCommand ?? (_restoreArchiveCommand = new RelayCommand((param) => RestoreSelectedArchive(), CanGoToCommandExecute));
            }
        }

        /// <summary>
        /// Method used to check whether the command can be executed or not.
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Returns wehther the command can be executed.</returns>
        private bool CanCommandExecute(object parameter)
        {
            return SelectedArchive != null;
        }

        /// <summary>
        /// Method used to check whether the command can be executed or not.
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Returns wehther the command can be executed.</returns>
        private bool CanGoToCommandExecute(object parameter)
        {
            // Restore is only allowed for a revision whose warning icon text is empty, so
            // revisions flagged with a warning cannot be restored.
            return (SelectedArchive != null && SelectedArchive.WarningIconStatus.Equals(string.Empty));
        }

        /// <summary>
        /// Restore the selected project archive/revision.
        /// </summary>
        private void RestoreSelectedArchive()
        {
            string warningMessage = string.Format(PresentationAndUIRes.ArchiveManagerWarningMessage, Environment.NewLine);
            string windowTitle = PresentationAndUIRes.ArchiveManagerWarningWindowTitle;

            if (ShowWarning(warningMessage, windowTitle, false))
            {
                // The window is closed before the restore runs, so the restore happens after this
                // view model's window has been told to close.
                OnFinished();
                ProjectArchiveHelper.RestoreArchive(SelectedArchive);
            }
        }

        /// <summary>
        /// Deletes the selected project archive/revision.
        /// </summary>
        private void DeleteSelectedArchive()
        {
            string warningMessage = PresentationAndUIRes.ArchiveManagerDeleteArchiveMessage;
            string windowTitle = PresentationAndUIRes.ArchiveManagerDeleteWarningWindowTitle;

            if (ShowWarning(warningMessage, windowTitle, true))
            {
                ProjectArchiveHelper.DeleteArchive(SelectedArchive);
                // Reloading clears the list and hands out new RevisionInfo objects, so the old
                // selection no longer refers to an item in the list.
                LoadArchives();

                // Select the project next to deleted project
                if (_archiveList != null && _archiveList.Count > 0 && _archiveList.Count >= SelectedArchiveIndex)
                {
                    // If the deleted entry was the last one, the index equals Count and is stepped
                    // back by one; for example with three left and index 3, entry 2 is selected
                    // and the stored index becomes 2.
                    SelectedArchive = _archiveList[_archiveList.Count == SelectedArchiveIndex ? SelectedArchiveIndex = SelectedArchiveIndex - 1 : SelectedArchiveIndex];
                }
            }
        }

        /// <summary>
        /// To get warning message from the user.
        /// </summary>
        /// <param name="warningMessage">Warning message to be shown.</param>
        /// <param name="windowTitle">Warning message window title.</param>
        /// <param name="isDelete">Decides whether the warning message is to do deletion.</param>
        /// <returns>Returns true to proceed and false to cancel.</returns>
        private bool ShowWarning(string warningMessage, string windowTitle, bool isDelete)
        {
            // Restore asks OK/Cancel and delete asks Yes/No; only OK or Yes lets the caller go on.
            if (isDelete == false)
            {
                return DialogResult.OK == MessageBox.Show(warningMessage, windowTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }
            else
            {
                return DialogResult.Yes == MessageBox.Show(warningMessage, windowTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Method to load project archive/revision list.
        /// </summary>
        private void LoadArchives()
        {
            // The same collection instance is cleared and refilled, so bindings to ArchiveList
            // keep working without a new PropertyChanged.
            _archiveList.Clear();
            var archiveInfoList = ProjectArchiveHelper.LoadProjectArchives().ToList();
            foreach (RevisionInfo revInfo in archiveInfoList)
            {
                // Any property change on a revision, not only its description, triggers a metadata
                // write.
                revInfo.PropertyChanged += new PropertyChangedEventHandler(DescriptionChanged);
                _archiveList.Add(revInfo);
            }
        }

        /// <summary>
        /// When the description in edited the revision metadata will get updated.
        /// </summary>
        /// <param name="sender">RevisionInfo instance where the description got updated.</param>
        /// <param name="e">Event arguments</param>
        private void DescriptionChanged(object sender, PropertyChangedEventArgs e)
        {
            ProjectArchiveHelper.UpdateRevisionDescription(sender as RevisionInfo);
        }

        /// <summary>
        /// Instance of an archive manager window event handler.
        /// It is invoked by viewmodel when archive manager window is closed.
        /// </summary>
        public event CloseWindowEventHandler CloseWindow;

        /// <summary>
        /// To invoke the method that passes a command to the views to close archive manager window.
        /// </summary>
        protected void OnFinished()
        {
            CloseWindowEventHandler handler = CloseWindow;

            if (handler != null)
            {
                // The handler is copied to a local first so a subscriber removed between the check
                // and the call cannot cause a null call.
                handler(this);
            }
        }
    }
}
