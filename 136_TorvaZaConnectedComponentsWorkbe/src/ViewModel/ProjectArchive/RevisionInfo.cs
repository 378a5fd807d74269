/*
 * Holds the details of one project revision for display: tool version, revision file name,
 * timestamp, description, project name, and a warning icon and tooltip. Each setter stores a value
 * only when it differs from the current one. Description is the only property that raises
 * PropertyChanged, so a bound view refreshes itself after a change to that field alone.
 */
using System;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ProjectArchive
{
    public class RevisionInfo: INotifyPropertyChanged
    {
        /// <summary>
        /// The warning icon status starts as an empty string, while the other strings start as null
        /// and the timestamp starts as default(DateTime).
        /// </summary>
        private string _warningIconStatus = String.Empty;
        private string _ccwVersion;
        private string _revFileName;
        private DateTime _timestamp;
        private string _description;
        private string _projectName;
        private string _warningToolTip;

        public string CCWVersion
        {
            get { return _ccwVersion; }
            set
            {
                // String != compares contents, so assigning an equal string that is a different
                // instance changes nothing.
                if (value != _ccwVersion)
                {
                    _ccwVersion = value;
                }
            }
        }

        public string RevFileName
        {
            get { return _revFileName; }
            set
            {
                if (value != _revFileName)
                {
                    _revFileName = value;
                }
            }
        }

        public DateTime Timestamp
        {
            get { return _timestamp; }
            set
            {
                if (value != _timestamp)
                {
                    _timestamp = value;
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                // Raised only after the field is updated and only on a real change, so setting the
                // same text twice notifies once.
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (value != _projectName)
                {
                    _projectName = value;
                }
            }
        }

        public string WarningIconStatus
        {
            get { return _warningIconStatus; }
            set
            {
                if (value != _warningIconStatus)
                {
                    _warningIconStatus = value;
                }
            }
        }

        public string WarningToolTip
        {
            get {return _warningToolTip;}
            set {
                if (value != _warningToolTip)
                {
                    _warningToolTip = value;
                }
            }
        }

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached, and the name passed in must match the
        /// property name exactly for a binding to pick it up.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //{INotifyPropertyChanged Member}
    }
}
