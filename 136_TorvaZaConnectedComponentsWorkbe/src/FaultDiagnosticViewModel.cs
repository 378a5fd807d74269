/*
 * Shows a connected controller's major fault on a diagnostic page and saves the controller's
 * technical-support fault log to a text file. When the inherited system-status event fires while
 * online, the view model reads the halt byte and the major error code from SystemStatus. It turns
 * them into four notifying properties, which are blanked whenever IsFaulted is false.
 * SaveFaultLogToFile first uploads a fresh fault log into _faultLog, then formats it with
 * GetFaultLogInfo and writes or appends it to a date-named file under the user's Personal folder.
 * Only the parameterless constructor subscribes the status handler, and CleanUp removes that
 * subscription.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Holds a single module name, set at construction and changeable afterwards through the public
    /// setter.
    /// </summary>
    public class OnlineModule
    {
        public String Name { get; set; }

        public OnlineModule(String name)
        {
            this.Name = name;
        }
    }

    public class FaultDiagnosticViewModel : SystemStatusUpdater, IDiagnosticPageViewModel
    {
        #region Private non reactive Data Member
        private Boolean _faultOccured;                                          // to check if any fault occured in the controller
        private TechnicalSupportFaultLog _faultLog;                             // to store the fault log read from the controller
        private RelayCommand _clearFaultAction;                                 // for clear fault button
        /// <summary>
        /// An empty value makes FileName fall back to the date-stamped default instead of returning
        /// this field.
        /// </summary>
        private String _filename = String.Empty;                                // log filename
        private String _faultStatus = String.Empty;                             // Store the Fault Status
        private String _faultCode = String.Empty;                               // Store the Fault Code
        private String _faultErrorDescription = String.Empty;                   // Store the Error Description

        private const String CCW = "CCW";                                              // Folder name 
        private const String FAULT_LOG = "Fault Log";                                  // Folder name
        /// <summary>
        /// FileName fills the three placeholders with month, day and year, in that order, with no
        /// zero padding.
        /// </summary>
        private const String DEFAULT_LOG_FILENAME = "Controller_Fault_Log_{0}_{1}_{2}.txt"; // Default filename used in SaveLogFile dialog

        #endregion

        #region  Constructor
        // Constructor
        public FaultDiagnosticViewModel()
        {
            // Wires the status-change handler; the parameterized constructor does not call this,
            // so it relies on Refresh for updates.
            Initialize();
        }

        /// <summary>
        /// Parametrized Contructor
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <param name="connectedController"></param>
        /// <param name="sysStatus"></param>
        public FaultDiagnosticViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController, SystemStatus sysStatus)
            : base(deviceInfo, connectedController)
        {
            // This is the status object that UpdateProperties and GetFaultErrorDescription read.
            SystemStatus = sysStatus;
        }

        #endregion

        #region Property
        /// <summary>
        /// The default pre-defined directory for storing fault logs
        /// </summary>
        public String FileDirectory
        {
            get
            {
                // Recomputed on every read: the Personal folder, a separator, then CCW and Fault
                // Log joined as nested folders.
                String filePath = String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.DirectorySeparatorChar.ToString(), Path.Combine(CCW, FAULT_LOG));
                return filePath;
            }
        }

        /// <summary>
        /// The default pre-defined file name for storing fault logs
        /// </summary>
        public String FileName
        {
            get
            {
                // The default is rebuilt from the clock on each read and never stored back, so
                // saves made on different days land in different files.
                if (String.IsNullOrEmpty(_filename))
                {
                    DateTime timeNow = DateTime.Now;
                    return String.Format(DEFAULT_LOG_FILENAME, timeNow.Month, timeNow.Day, timeNow.Year);
                }
                return _filename;
            }
            set
            {
                // Unlike the fault properties, this setter raises no change notification.
                if (value != _filename)
                {
                    _filename = value;
                }
            }
        }

        /// <summary>
        /// Fault status of module.
        /// </summary>
        public String FaultStatus
        {
            get { return _faultStatus; }
            // Only Refreshproperties assigns this, and only a real change raises the notification,
            // so repeated identical statuses cause no UI churn.
            private set
            {
                if (value != _faultStatus)
                {
                    _faultStatus = value;
                    NotifyPropertyChanged("FaultStatus");
                }
            }
        }

        /// <summary>
        /// Formatted major error code of module.
        /// </summary>
        public String FaultCode
        {
            get { return _faultCode; }
            private set
            {
                if (value != _faultCode)
                {
                    _faultCode = value;
                    NotifyPropertyChanged("FaultCode");
                }
            }
        }

        /// <summary>
        /// error description for major error code.
        /// </summary>
        public String FaultErrorDescription
        {
            get { return _faultErrorDescription; }
            // Public setter; besides Refreshproperties, ControllerIsOnlineChanged clears it when
            // the controller goes offline.
            set
            {
                if (value != _faultErrorDescription)
                {
                    _faultErrorDescription = value;
                    NotifyPropertyChanged("FaultErrorDescription");
                }
            }
        }

        /// <summary>
        /// Flag to indicate whether the M/C is faulted or not.
        /// </summary>
        public Boolean FaultOccured
        {
            get { return _faultOccured; }
            private set
            {
                if (value != _faultOccured)
                {
                    _faultOccured = value;
                    NotifyPropertyChanged("FaultOccured");
                }
            }
        }
        #endregion 

        #region Private Methods

        /// <summary>
        /// Initialize The Event
        /// </summary>
        void Initialize()
        {
            // CleanUp detaches this same handler, so each subscription made here should be paired
            // with a CleanUp call.
            IsSystemStatusObjectChanged += OnSystemStatusObjectChanged;
        }

        /// <summary>
        /// System Status Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSystemStatusObjectChanged(object sender, EventArgs e)
        {
            // Status changes arriving while offline are ignored, so the displayed fault values
            // keep whatever they last held.
            if (IsOnline)
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Update the data going to UI, when the machine is online
        /// </summary>
        void UpdateProperties()
        {
            // A null status leaves all four fault properties unchanged rather than clearing them.
            if (null != SystemStatus)
            {
                Refreshproperties(SystemStatus.MajorErrorHalted, SystemStatus.MajorErrorCode);
            }
        }

        /// <summary>
        /// Method to update the ViewModeling class properties
        /// </summary>
        /// <param name="majorErrorHalt"></param>
        /// <param name="majorErrorCode"></param>
        void Refreshproperties(Byte majorErrorHalt, UInt16 majorErrorCode)
        {
            // IsFaulted alone decides. When it is false all three strings become empty whatever
            // the halt byte and code hold; when it is true each is derived from the passed values.
            FaultOccured = IsFaulted;
            FaultStatus = IsFaulted ? GetFaultStatus(majorErrorHalt) : String.Empty;
            FaultCode = IsFaulted ? GetFormatErrorCode(majorErrorCode) : String.Empty;
            FaultErrorDescription = IsFaulted ? GetFaultErrorDescription(majorErrorCode) : String.Empty;
        }

        /// <summary>
        /// get Fault Status from majorErrorHalt
        /// </summary>
        /// <param name="majorErrorHalt"></param>
        /// <returns></returns>
        String GetFaultStatus(Byte majorErrorHalt)
        {
            // If majorErrorHalt = 0, Major error occured but not halted.
            if (majorErrorHalt != 0)
            {
                // Any nonzero halt byte selects this text, and only zero selects the other, so the
                // byte is treated as a flag, not a range.
                return PresentationAndUIRes.PresentaionAndUIFaultedRangeValue;
            }
            else
            {
                return PresentationAndUIRes.FaultMajorErrorHaltedOperatingRangeValue;
            }
        }

        /// <summary>
        /// get Fault Error Description
        /// </summary>
        /// <param name="majorErrorCode"></param>
        /// <returns></returns>
        String GetFaultErrorDescription(UInt16 majorErrorCode)
        {
            // Reached only through UpdateProperties, which has already checked SystemStatus for
            // null.
            return SystemStatus.GetMajorErrorCodeDescription(majorErrorCode);
        }

        /// <summary>
        /// Clear Major Error
        /// </summary>
        /// <returns>Boolean </returns>
        Boolean ClearMajorError()
        {
            if (IsOnline)
            {
                // Online, the outcome of the controller request is passed straight through;
                // offline, true comes back without contacting anything.
                if (DeviceInfo.Instance.ClearMajorError())
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        ///Format ErrorCode to Display
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        String GetFormatErrorCode(UInt16 errorCode)
        {
            // Pads to four uppercase hex digits, e.g. 26 becomes "0x001A"; a UInt16 never needs
            // more than four.
            return String.Format("0x{0:X4}", errorCode);
        }

        /// <summary>
        /// Get Fault Log information from the Fault Log object to display to the user.
        /// </summary>
        /// <returns>String</returns>
        public String GetFaultLogInfo()
        {
            // Any exception is logged and an empty string is returned. This includes a null
            // _faultLog when no upload has ever been stored.
            try
            {
                StringBuilder faultLogStringBuilder = new StringBuilder();

                // AppendLine adds its own newline after the embedded "\r\n", so each header is
                // followed by a blank line.
                faultLogStringBuilder.AppendLine(DateTime.Now.ToString() + "\r\n");

                faultLogStringBuilder.AppendLine("[GeneralInfo]" + "\r\n");
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t{1}", "ProcessorCatalogNumber", DeviceInfo.Instance.Controller.CatalogID));
                // The {1:X} format gives uppercase hex with no padding, e.g. 255 prints as 0xFF.
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t\t0x{1:X}", "BootFWRevision", FaultLog.BootFWVersion));
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t\t0x{1:X}", "OSFWRevision", FaultLog.OSFWVersion));
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t{1}", "StartIndexForNon-recoverableFaults", FaultLog.StartIndexForHardFault));
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t{1}", "NumberOfNon-recoverableFaults", FaultLog.NumberOfHardFault));
                faultLogStringBuilder.AppendLine("\r\n");

                faultLogStringBuilder.AppendLine("[Detailed Non-recoverable Fault Information]");
                // Runs to the reported count but skips indexes past the array's end, so a count of
                // 3 with a two-element array prints entries 0 and 1 without throwing.
                for (UInt16 i = 0; i < FaultLog.NumberOfHardFault; i++)
                {
                    if (FaultLog.HardFaultInformationLogArray.Length > i)
                    {
                        faultLogStringBuilder.AppendLine(String.Format("\t[Non-recoverableFault#{0}]", i));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t{1}", "ControllerMode", FaultLog.HardFaultInformationLogArray[i].ControllerMode));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t{1}", "IndexOfNon-recoverableFault", FaultLog.HardFaultInformationLogArray[i].IndexOfHardFault));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t0x{1:X}", "FaultCode", FaultLog.HardFaultInformationLogArray[i].FaultCode));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t\t0x{1:X}", "TestID", FaultLog.HardFaultInformationLogArray[i].TestID));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t0x{1:X}", "FaultSource", FaultLog.HardFaultInformationLogArray[i].FaultSource));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t0x{1:X}", "NewErrorFlag", FaultLog.HardFaultInformationLogArray[i].NewErrorFlag));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t0x{1:X}", "FaultAddress", FaultLog.HardFaultInformationLogArray[i].FaultAddress));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t0x{1:X}", "SystemStackPointer", FaultLog.HardFaultInformationLogArray[i].SystemStackPointer));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t\t0x{1:X}", "FreeFormArea", FaultLog.HardFaultInformationLogArray[i].FreeFormArea));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=\t0x{1:X}", "BootResetReason", FaultLog.HardFaultInformationLogArray[i].BootResetReason));
                        faultLogStringBuilder.AppendLine(String.Format("\t{0}=0x{1:X}", "BootWatchDogResetReason", FaultLog.HardFaultInformationLogArray[i].BootWatchdogResetOccured));
                        faultLogStringBuilder.AppendLine(String.Format("{0}=\t\t\t0x{1:X}", "CRC", FaultLog.HardFaultInformationLogArray[i].CRC));
                        // Blank separator lines go between entries but not after the last one; the
                        // blank line before the last-fault section comes from the following
                        // append.
                        if (i < FaultLog.NumberOfHardFault - 1)
                        {
                            faultLogStringBuilder.AppendLine("\r\n");
                        }
                    }
                }

                faultLogStringBuilder.AppendLine("\r\n");
                faultLogStringBuilder.AppendLine("[Last Fault]");
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t\t0x{1}", "ControllerMode", FaultLog.NonHardFaultInformationLog.ControllerMode));
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t\t0x{1:X}", "FaultCode", FaultLog.NonHardFaultInformationLog.FaultCode));
                faultLogStringBuilder.AppendLine(String.Format("{0}=\t\t\t0x{1:X}", "CRC", FaultLog.NonHardFaultInformationLog.CRC));
                faultLogStringBuilder.AppendLine("\r\n");

                //return faultlog
                return faultLogStringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error("Error in Getting Fault Log: " + ex.Message);
                return string.Empty;

            }
        }

        /// <summary>
        /// Read-only view of the log; only UpdateDataObjects assigns the backing field.
        /// </summary>
        TechnicalSupportFaultLog FaultLog
        {
            get { return _faultLog; }
        }
        /// <summary>
        /// Update Data Objects
        /// </summary>
        public virtual void UpdateDataObjects()
        {
            if (null != DeviceInfoInstance)
            {
                // A null or non-matching upload result leaves the previously stored log in place.
                // Nothing changes at all when DeviceInfoInstance is null.
                TechnicalSupportFaultLog techSupportFaultObject = (new TechnicalSupportFaultLog()).Upload(false) as TechnicalSupportFaultLog;
                if (null != techSupportFaultObject)
                {
                    _faultLog = techSupportFaultObject;
                }
            }
        }
        #endregion

        #region Command Execution
        //Command which will do clear action for clear fault button
        public RelayCommand ClearFaultAction
        {
            get
            {
                // Created lazily once, so every binding receives the same command instance.
                if (null == _clearFaultAction)
                {
                    _clearFaultAction = new RelayCommand(param => this.ClearFaultActionCommand());
                }
                return _clearFaultAction;
            }
        }

        /// <summary>
        /// Command to clear fault
        /// </summary>
        void ClearFaultActionCommand()
        {
            try
            {
                // Any exception from the clear request is logged here and not passed back to the
                // command caller.
                Logger.DebugFormat("Executing ClearMajorErrorAction.");
                ClearMajorError();
            }
            catch (Exception ex)
            {
                Logger.Error("Error in Clearing Major Fault : " + ex.Message);
            }
        }

        /// <summary>
        /// Common method to save Fault log to file
        /// </summary>
        public void SaveFaultLogToFile()
        {
            StreamWriter stream = null;

            try
            {
                // Uploads first so the file reflects the controller's current log rather than an
                // earlier upload.
                UpdateDataObjects();

                //Check DirectoryExisting
                DirectoryInfo dirInfo = new DirectoryInfo(FileDirectory);
                if (!dirInfo.Exists)
                {
                    // DirectoryInfo.Create also creates any missing parent folders, so both CCW
                    // and Fault Log appear in one call.
                    dirInfo.Create();
                }

                // Create log file
                FileInfo fileInfo = new FileInfo(Path.Combine(FileDirectory, FileName));
                if (null != fileInfo)
                {
                    // An existing file with the same name, such as an earlier save on the same
                    // day, is appended to. Each save adds a new timestamped block instead of
                    // overwriting.
                    if (!fileInfo.Exists)
                    {
                        stream = fileInfo.CreateText();
                    }
                    else
                    {
                        stream = fileInfo.AppendText();
                    }
                    if (null != stream)
                    {
                        // If formatting fails, an empty string is written, so the file is still
                        // created or left unchanged in content.
                        stream.Write(GetFaultLogInfo());
                        stream.Close();
                    }
                }
            }
            catch (IOException)
            {
                // Any IO failure is only logged here, with no message to the user, unlike the
                // permission case below.
                Logger.DebugFormat("Handling IOException in FaultLogPresenter.SaveFaultLogToFile...");
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show(PresentationAndUIRes.FaultControllerLogFailToSaveWithNoPermission, PresentationAndUIRes.SaveFileDialogSaveFileCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.DebugFormat("Handling UnauthorizedAccessException in FaultLogPresenter.SaveFaultLogToFile...");
            }
            finally
            {
                if (null != stream)
                {
                    // On the success path the writer was already closed and disposing again has no
                    // effect; on the failure paths this releases a writer left open.
                    stream.Dispose();
                }
            }
        }

        public void Refresh()
        {
            // Unlike the event handler, this re-reads SystemStatus without checking IsOnline.
            UpdateProperties();
        }
        #endregion

        #region Public and Protected Methods

        /// <summary>
        /// Set the Status for Controller Fault Occured
        /// </summary>
        /// <param name="isFaulted"></param>
        public void SetIsFaultedStatus(bool isFaulted)
        {
            // Only stores the flag; the displayed properties pick it up on the next
            // UpdateProperties, via the status event or Refresh.
            IsFaulted = isFaulted;
        }

        /// <summary>
        /// handle controller-related event notification of it's online state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            // The base handler runs before the offline check below.
            base.ControllerIsOnlineChanged(sender, e);
            if (!IsOnline)
            {
                // clean fault Description.
                FaultErrorDescription = String.Empty;
                // Going offline clears only the description here; FaultStatus, FaultCode and
                // FaultOccured keep their last values.
                CloseDiagnoseToolWindow();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Cleanup method
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                // Remove controller event listeners
                IsSystemStatusObjectChanged -= new EventHandler(OnSystemStatusObjectChanged);
            }
            catch (Exception ex)
            {
                Logger.Error("Error in cleaning up MajorFaultViewModel class: " + ex.Message);
            }
            finally
            {
                // Base cleanup runs even if detaching the handler threw.
                base.CleanUp();
            }
        }
        #endregion
    }

}
