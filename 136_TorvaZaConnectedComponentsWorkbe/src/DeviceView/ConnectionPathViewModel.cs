using System;
using System.Windows.Forms;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800Controller;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DeviceView
{
    /// <summary>
    /// ViewModel for browsing the controller connection path
    /// </summary>
    public class ConnectionPathViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Manages all device communication preferences.
        /// </summary>
        private readonly DevicePreferenceManager _devicePreferenceManager;

        /// <summary>
        /// Command to select the controller connection path
        /// </summary>
        private RelayCommand _selectConnectionPathCommand;

        /// <summary>
        /// Command to clear the controller connection path from ConnectionPath field
        /// </summary>
        private RelayCommand _clearConnectionPathCommand;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ConnectionPathViewModel()
        {
            // Design-time instances use the shared preference manager because no manager is passed
            // in.
            this._devicePreferenceManager = DevicePreferenceManager.Instance;
        }

        /// <summary>
        /// Constructor invoked at run time.
        /// </summary>
        /// <param name="deviceInfo">device information</param>
        /// <param name="connectedController">Connected controller  Instance</param>
        /// <param name="devicePreferenceManager">Manages all device communication preferences.</param>
        public ConnectionPathViewModel(
            IDeviceInfo deviceInfo, 
            ConnectedController connectedController,
            DevicePreferenceManager devicePreferenceManager)
            : base(deviceInfo, connectedController)
        {
            this._devicePreferenceManager = devicePreferenceManager;
            // The controller is assigned here as well as passed to the base, so the browse and
            // set-path calls below reach this instance.
            this.ConnectedControllerInstance = connectedController;
        }

        /// <summary>
        /// Gets the command for SelectConnectionPath
        /// </summary>
        public RelayCommand SelectConnectionPathCommand
        {
            get
            {
                if (this._selectConnectionPathCommand == null)
                {
                    this._selectConnectionPathCommand = new RelayCommand(
                        param =>
                        {
                            this.BrowseConnection();
                        }, CanCommandExecute);
                }

                return this._selectConnectionPathCommand;
            }
        }

        /// <summary>
        /// Gets the command for ClearConnectionPath
        /// </summary>
        public RelayCommand ClearConnectionPathCommand
        {
            get
            {
                if (this._clearConnectionPathCommand == null)
                {
                    this._clearConnectionPathCommand = new RelayCommand(
                        param =>
                        {
                            this.ClearConnectionPath();
                        }, CanCommandExecute);
                }

                return this._clearConnectionPathCommand;
            }
        }

        /// <summary>
        /// Returns the Recent pathes used for Project to Device and vice versa or Datalog/recipe operations
        /// </summary>
        public List<string> RecentConnectionPaths
        {
            get
            {
                // Read on every get; the list is not cached, so the binding sees the latest recent
                // connections.
                return MRUItemsUtil.GetRecentConnections();
            }
        }
        
        /// <summary>
        /// Gets or sets connection path
        /// </summary>
        public string ConnectionPath
        {
            get
            {
                if (this._devicePreferenceManager.DevicePreferences != null)
                {
                    return this._devicePreferenceManager.DevicePreferences.Micro800ConnectionPath;
                }

                // Without loaded preferences the path shows as empty, and the setter then never
                // forwards a value.
                return string.Empty;
            }

            set
            {
                // A null value throws here when preferences are loaded; the clear command passes
                // string.Empty, never null.
                if (this._devicePreferenceManager.DevicePreferences != null &&                    
                    !value.Equals(this._devicePreferenceManager.DevicePreferences.Micro800ConnectionPath, StringComparison.OrdinalIgnoreCase))
                {
                    ConnectedControllerInstance.SetSelectedPath(value);
                }

                // Raised even when nothing was stored, so the bound field reverts to the stored
                // path after a rejected or equal edit.
                this.NotifyPropertyChanged("ConnectionPath");
            }
        }

        /// <summary>
        /// Clears the connection path
        /// </summary>
        private void ClearConnectionPath()
        {
            this.ConnectionPath = string.Empty;
        }

        /// <summary>
        /// Check if the command can be executed
        /// </summary>
        /// <param name="parameter">Command Parameter</param>
        /// <returns>Bool if the command can be execute or not.</returns>
        private bool CanCommandExecute(object parameter)
        {
            // The path can be changed only while offline and not building, so that the connection
            // is not changed during use.
            return !IsOnline && !IsBuilding;
        }

        /// <summary>
        /// Displays the Open Connection Dialog
        /// </summary>
        private void BrowseConnection()
        {
            try
            {
                // Windows Forms cursor, since the path selection below is shown modally on this
                // thread.
                Cursor.Current = Cursors.WaitCursor;

                if (this.ConnectedControllerInstance != null)
                {
                    this.ConnectedControllerInstance.SelectPathToDevice();

                    // If the dialog returns no path, for example when cancelled, the previous path
                    // is restored on the controller rather than left empty.
                    if (string.IsNullOrEmpty(this.ConnectedControllerInstance.SelectedPath))
                    {
                        this.ConnectedControllerInstance.SetSelectedPath(this.ConnectionPath);
                    }
                    else
                    {
                        this.ConnectionPath = this.ConnectedControllerInstance.SelectedPath;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
            finally
            {
                // The cursor is restored even when the selection throws; errors are only logged.
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
