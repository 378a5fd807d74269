using System;
using SELDALOR.PipeBase;
using BRIROTO.BasicObjects;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// Contains controller communications API to be called on IControllerSmartMonitor thread
    /// </summary>
    public interface IMicro800ConnectedController
    {
        /// <summary>
        /// Gets the path through which the controller is connected
        /// </summary>
        string SelectedPath { get; }

        /// <summary>
        /// Gets or sets a value indicating whether connection is lost
        /// </summary>
        bool IsConnectionLost { get; set; }

        /// <summary>
        /// Gets the state of the controller
        /// </summary>
        IControllerStateChange ControllerState { get; }

        /// <summary>
        /// Gets a value indicating whether the controller is online
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// Occurs when the controller goes online or offline
        /// </summary>
        event EventHandler IsOnlineChanged;

        /// <summary>
        /// Go online with the controller
        /// </summary>
        /// <param name="goOnlineInAction">Indicate if we are going online with controller for download / upload operation</param>
        void GoOnline(UserAction goOnlineInAction);

        /// <summary>
        /// Go offline with the controller
        /// </summary>
        void GoOffline();

        /// <summary>
        /// Download the current RAP file to the controller
        /// </summary>
        void Download();

        /// <summary>
        /// Finish the controller download
        /// </summary>
        void FinishDownload();

        /// <summary>
        /// Upload the current RAP file from the controller
        /// </summary>
        void Upload();

        /// <summary>
        /// Finish the controller upload
        /// </summary>
        /// <param name="terminateUpload">Flag to terminate upload</param>
        void FinishUpload(bool terminateUpload);

        /// <summary>
        /// Notify HSC that we are starting a local debug.
        /// This should also send notifications to remove secondary or tertiary devices in the 
        /// HSC project until StartBuild is called.  This is needed to prevent access to the device
        /// from trying to use CmbCmd while we are attempting a local debug.
        /// </summary>
        void StartDebug();

        /// <summary>
        /// Notify HSC that we are finishing a local debug.  This should restore any materials removed
        /// from the controller to offline mode.  FinishBuild() will also get called once after calling
        /// this for full transfers.
        /// </summary>
        void FinishDebug();

        /// <summary>
        /// Notify HSC that we are starting an incremental build.
        /// </summary>
        void StartBuild();

        /// <summary>
        /// Notify HSC that we are ending an incremental build.
        /// </summary>
        void FinishBuild();

        /// <summary>
        /// Notify HSC that a combined on-line edit and debug operation is starting
        /// </summary>
        void StartOnlineChange();

        /// <summary>
        /// Notify HSC that a combined on-line edit and debug operation is completing
        /// </summary>
        void FinishOnlineChange();

        /// <summary>
        /// Obtains the scan manager for a connected controller
        /// </summary>
        IScanManager ScanManager { get; }

        /// <summary>
        /// Changes operating mode of controller to Program mode
        /// </summary>
        /// <returns><c>True</c> if operating mode is changed successfully to Program mode, otherwise returns <c>False</c></returns>
        bool ProgramMode();

        /// <summary>
        /// Changes operating mode of controller to Run mode
        /// </summary>
        /// <returns><c>True</c> if operating mode is changed successfully to Run mode, otherwise returns <c>False</c></returns>
        bool RunMode();

        /// <summary>
        /// Connected status
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Checks controller's connection state
        /// </summary>
        /// <returns><c>True</c> if controller is connected, otherwise returns <c>False</c></returns>
        bool IsConnected();

        /// <summary>
        /// Uploads controller's status
        /// </summary>
        /// <returns><c>True</c> if controller's status is uploaded successfully, otherwise returns <c>False</c></returns>
        bool UploadSystemStatus();

        /// <summary>
        /// Gets the device connection status
        /// </summary>
        /// <returns>Device connection status</returns>
        ConnectionStatus GetConnectionStatus();

        /// <summary>
        /// Read Controller General status
        /// </summary>
        /// <param name="timedOut">Has the query timed out</param>
        /// <returns>General Status</returns>
        ushort GetGeneralStatus(ref bool timedOut);

        /// <summary>
        /// Send message to controller
        /// </summary>
        /// <param name="cipParam">CIP parameter to be sent to the controller.<br/>
        /// cipParam.Object - CCWCIPObject identifying the specific controller object for the command<br/>
        /// cipParam.Direction - Int32 enumeration identifying the directionality of the command (Publish, Upload, Download, or Subscribe)<br/>
        /// cipParam.setting[] - Array of uint<br/>
        /// For Download, ZALVELIA's command -
        /// setting[0] -  0xA7 for Look UP and 0x58 for Store
        /// setting[1] -  start element number
        /// setting[2] -  end element number - 1 (range 0 to 0x3ffff, element's address in 0 - 0x0ffff, offset in 0 - 0x2ffff, i/o value in 0x30000 - 0x3ffff
        /// For Download, Logical Connect Command
        /// setting[0] should be set to 0x3 (Command for uploading data from controller) or 0x5 (Command for Downloading data to controller) 
        /// setting[1] should be set to 0x1 (Start element number)
        /// setting[2] should be set to 0xffffff - 1 
        /// </param>
        /// <returns>Operation status true or false</returns>
        bool SendMessage(ref PipeTransaction cipParam);

        /// <summary>
        /// Write data into controller memory
        /// </summary>
        /// <param name="obj">CCWCIPObject to be written to the controller</param>
        /// <returns>Operation status true or false</returns>
        bool DownloadCipObject(object obj);

        /// <summary>
        /// Read data from controller memory
        /// </summary>
        /// <param name="classID">ClassID of the CCWCIPObject to be read</param>
        /// <param name="instanceID">InstanceID of the CCWCIPObject to be read</param>
        /// <param name="updateDeviceInfo">Indication that controller device info needs to be updated</param>        
        /// <returns>CCWCIPObject uploaded from the controller.</returns>
        object UploadCipObject(Guid classID, ushort instanceID, bool updateDeviceInfo);

        /// <summary>
        /// Read data from controller memory
        /// </summary>
        /// <param name="classID">ClassID of the CCWCIPObject to be read</param>
        /// <param name="updateDeviceInfo">Indication that controller device info needs to be updated</param>        
        /// <returns>CCWCIPObject uploaded from the controller.</returns>
        object UploadCipObject(Guid classID, bool updateDeviceInfo);

        #region NON-CCW Interfaces
        /// <summary>
        /// Flag that RAP file is dirty since the last successful build
        /// </summary>
        bool IsProjectDirty { get; }

        /// <summary>
        /// Flag if the controller application is up to date
        /// </summary>
        bool IsCompilationUpToDate { get; }

        /// <summary>
        /// To get controller mode when controller is online.
        /// </summary>
        /// <returns>Controller Mode</returns>
        ControllerMode GetCurrentControllerMode();

        /// <summary>
        /// For IKE code to check if there are uncommitted changes
        /// </summary>
        /// <returns>Flag if there are uncommitted changes</returns>
        bool HaveUncommittedChanges();
        #endregion
    }
}
