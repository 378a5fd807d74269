/*
 * Wraps a file entry as a checkable row that exposes its name and path read-only and raises a
 * notification when the check flag changes. ConstructFromFiles turns a sequence of entries into an
 * observable collection of rows, each checked at first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    public class DLGRCPFileViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;
        FileParameters _file;

        public DLGRCPFileViewModel(FileParameters file)
        {
            _file = file;
            // Rows start checked. Nothing has subscribed yet, so this first set raises an event
            // that no one receives.
            IsChecked = true;
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The event fires only on a real change, so setting the same value again is
                // silent.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        public string FileName
        {
            get
            {
                return File.FileName;
            }
        }

        public string Path
        {
            get
            {
                return File.Path;
            }
        }

        public FileParameters File { get { return _file; } }


        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot produce a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                handler(this, args);
            }
        }

        public static ObservableCollection<DLGRCPFileViewModel> ConstructFromFiles(IEnumerable<FileParameters> files)
        {
            var collection = new ObservableCollection<DLGRCPFileViewModel>();
            // A null sequence gives an empty collection, not null.
            if (files != null)
            {
                foreach (var file in files) collection.Add(new DLGRCPFileViewModel(file));
            }
            return collection;
        }
    }
}
