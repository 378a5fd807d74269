using System.Collections.Generic;
using System.Windows.Input;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;
using System.Windows.Media;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using System.Collections.ObjectModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>
    /// Adds file-management hooks to the system-status updater. Every method here is empty or
    /// returns a fixed default, so a derived page overrides only the operations it supports.
    /// </summary>
    public abstract class ManageFactoryViewModel : SystemStatusUpdater
    {
        public ManageFactoryViewModel()
        {
        }
        public ManageFactoryViewModel(IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
        }

        public virtual bool CanExecute(ICommand command)
        {
            // Enables every command unless a derived class overrides this.
            return true;
        }

        public virtual void CancelUpload()
        {
        }
        
        public virtual void DeleteFiles()
        {
        }

        public virtual void RefreshMemoryModuleStatus()
        {
        }

        public virtual void UploadFiles()
        {
        }
        public virtual void CancelDelete()
        {
        }
        public virtual void CancelSearch()
        {
        }

        public virtual void DownloadRecipes() 
        {
        }

        public virtual void CancelDownload()
        {
        }

        /// <summary>
        /// Receives a progress value during a long file operation. It does nothing in this base
        /// class.
        /// </summary>
        public virtual void ReportProgress(int ProgressSoFar)
        {
        }

        /// <summary>
        /// Receives a status text, a completion flag and the current count for an upload or delete.
        /// It does nothing by default.
        /// </summary>
        public virtual void ReportStatus(string UploadDeleteProgress, bool IsOperationComplete, int currentCount)
        {
        }

        public virtual FileOperation GetSelectedFileOperation()
        {
            // Without an override, the selected file operation is always overwriting an existing
            // file.
            return FileOperation.OverwriteFile;
        }

        public virtual ObservableCollection<DLGRCPFileViewModel> GetFileSearchResult()
        {
            // The default returns null, not an empty collection, so callers must check for null
            // unless a derived class overrides this.
            return null;
        }

        public virtual void CreateHeaderFile(string DatalogHeaderFilePath)
        {
        }

        public virtual void SetFileCount(int count)
        {
        }
        public virtual void SetFileCountAndName(int count, FileParameters fp)
        {
        }

        /// <summary>
        /// Accepts the list of files found by a search. The base class ignores it.
        /// </summary>
        public virtual void SetFileSearchResult(List<FileParameters> SearchfileResult)
        {
        }

        /// <summary>
        /// Accepts one entry whose upload failed. The base class ignores it.
        /// </summary>
        public virtual void SetUploadFailedFileSearchResult(FileParameters UploadFailedFileParam)
        {
        }

        public virtual void SetProgressBarColor(System.Windows.Media.Brush Color)
        {
        }

        /// <summary>
        /// Accepts a row to be queued for deletion. The base class ignores it.
        /// </summary>
        public virtual void AddFileInDeleteCollection(DLGRCPFileViewModel fp)
        {
        }

    }
}
