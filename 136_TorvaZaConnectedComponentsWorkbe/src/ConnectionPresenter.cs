using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Threading;
using System.Windows.Forms;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;
using SELDALOR.Micro800Controller;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.RunModeDownload;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// This presenter is responsible for monitoring and controlling the connection
    /// to a controller in a UI-independent way.
    /// </summary>
    public sealed class ConnectionPresenter : PresenterBase, IDisposable
    {
        /// <summary>
        /// Enum representing the different controller modes that can be
        /// displayed.
        /// </summary>
        public enum DisplayedMode
        {
            /// <summary>
            /// No controller mode is available (we're offline).
            /// </summary>
            NotAvailable,

            /// <summary>
            /// The controller is not in a known mode (like during power-up self-test). 
            /// </summary>
            NotKnown,

            /// <summary>
            /// The controller is in download mode.
            /// </summary>
            Download,

            /// <summary>
            /// The controller is in run mode.
            /// </summary>
            Run,

            /// <summary>
            /// The controller is in remote run mode.
            /// </summary>
            RunRemote,

            /// <summary>
            /// The controller is in program mode.
            /// </summary>
            Program,

            /// <summary>
            /// The controller is in remote program mode.
            /// </summary>
            ProgramRemote,
        }

        /// <summary>
        /// Enum representing the major fault states that can be reported
        /// by the GUI.  It's independent of any particular GUI framework,
        /// so we don't use the system (bool) here.
        /// </summary>
        public enum MajorFaultState
        {
            /// <summary>
            /// No major fault states are available (we're offline).
            /// </summary>
            NotAvailable,

            /// <summary>
            /// The "normal" controller value, but used for the offline case.
            /// </summary>
            Unknown,

            /// <summary>
            /// No major faults.
            /// </summary>
            OK,

            /// <summary>
            /// A major fault.
            /// </summary>
            Faulted,
        }

        /// <summary>
        /// Enum representing the soft switches that can be read or set.
        /// </summary>
        public enum SoftSwitch
        {
            None,
            ProgramDisabled,
            Program,
            RunDisabled,
            Run,
        }

        /// <summary>
        /// Enum to indicate which type of object is currently being used to configure the controller.
        /// </summary>
        public enum ConfigTarget
        {
            Online,
            Simulator
        }

        #region Logger
        private static CCWLogger logger = null;
        private static CCWLogger Logger
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // The logger is created lazily on first use. The check is not locked, so two
                // threads may each create one, and the last assignment wins.
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        #endregion

        #region Lifetime (Singleton and Constructor)

        /// <summary>
        /// Singleton for data model.
        /// </summary>
        private static ConnectionPresenter instance;

        /// <summary>
        /// Only instance of this presenter.
        /// </summary>
        public static ConnectionPresenter Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Forces the construction of the singleton instance of this presenter.
        /// </summary>
        static ConnectionPresenter()
        {
            // Create the instance.
            instance = new ConnectionPresenter();
        }

        /// <summary>
        /// Constructor.  Called once per connection instance.
        /// </summary>
        private ConnectionPresenter()
        {
            // Only descriptors registered here are served by this presenter; each one needs a
            // branch in GetRawValue.
            SupportedProperties.Add(this.IsOnlineProp);
            SupportedProperties.Add(this.ControllerModeProp);
            SupportedProperties.Add(this.SoftSwitchProp);
            SupportedProperties.Add(this.MajorFaultStatusProp);
            SupportedProperties.Add(this.UserActionProp);
            SupportedProperties.Add(this.IsBusyProp);
            SupportedProperties.Add(this.ConfigTargetProp);
            SupportedProperties.Add(this.TargetNameProp);
            SupportedProperties.Add(this.IsRemoteLCDConfigProp);

            // Monitors are attached last, because they immediately push values through the
            // descriptors registered above.
            this.InitializeMonitors();
        }

        #endregion Lifetime (Singleton and Constructor)

        #region Dispose

        private object syncLock = new object();
        
        /// <summary>
        /// True if we've been disposed already.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Destructor for this object -- calls the "real" Dispose to ensure it's finalized.
        /// </summary>
        ~ConnectionPresenter()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose will unregister the event handlers.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregister the event handlers to prevent memory leaks.
        /// </summary>
        public void Dispose(bool isDisposing)
        {
            if (!this.isDisposed)
            {
                if (isDisposing)
                {
                    // These unsubscriptions match InitializeMonitors one for one. A finalizer call
                    // (isDisposing false) skips them, since the singletons may already be gone.
                    ConnectedController.Instance.IsOnlineChanged -= this.Controller_IsOnlineChanged;
                    ConnectedController.Instance.IsDebugModeChanged -= this.Controller_IsDebugModeChanged;
                    ConnectedController.Instance.ControllerStateChanged -= this.Controller_ControllerStateChanged;
                    ConnectedController.Instance.ConfigSolutionTargetChanged -= this.Controller_ConfigSolnTargetChanged;
                    ConnectedController.Instance.PropertyChanged -= this.Controller_PropertyChanged;

                    DeviceInfo.Instance.ConfigurationRefreshed -= this.DeviceInfo_ConfigurationRefreshed;
                    DeviceInfo.Instance.IsWorkingConfigDirtyChanged -= this.DeviceInfo_IsWorkingConfigDirtyChanged;

                    RmdFacade.Unsubscribe<RmdModeChangedEventArgs>(RmdEventTypes.Mode, RmdModeChanged);
                }

                this.isDisposed = true;
            }
        }

        #endregion Dispose

        #region Presentation Properties

        #region IsOnlineProp, IsOnline

        /// <summary>
        /// PropDescriptor for whether we're online with the controller.
        /// </summary>
        public PropDescriptor<bool> IsOnlineProp
        {
            get
            {
                if (this.isOnlineProp == null)
                {
                    this.isOnlineProp = new PropDescriptor<bool>(this)
                    {
                        Text = "Is Online",
                        IsReadOnly = true,      // Prevent the Java GUI from trying to set this directly
                        // Just two values, true/false, used for CCW Java presenter only
                        ValueRangeType = RangeType.None,
                    };
                    this.IsOnlineProp.SetMappedValueRange(
                        false, PresentationAndUIRes.ConnectionIsOnlineDisconnectedRangeValue,
                        true, PresentationAndUIRes.ConnectionIsOnlineConnectedRangeValue);
                }
                return this.isOnlineProp;
            }
        }
        private PropDescriptor<bool> isOnlineProp;

        /// <summary>
        /// Local copy of the connection state, which fires a PropertyChanged
        /// event when it changes.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                return this.isOnline;
            }
            set
            {
                Logger.DebugFormat("Set IsOnline = {0}.", value);
                this.isOnline = value;
                // The state must be recomputed on every online/offline edge, because
                // ControllerState embeds the online flag and the displayed mode depends on it.
                if (this.isOnline)
                {
                    this.SetControllerState(ConnectedController.Instance.ControllerState);
                }
                else
                {
                    this.SetControllerState(null);
                }
                // IsOnline is pushed to the GUI only after the state update, so listeners see the
                // new mode and fault values no later than the online flag.
                base.ChangeValue(this.IsOnlineProp.GetWrappedValue(value, PropDescriptor.GetWrappedValueOption.MapAndWrap), this);
            }
        }
        private bool isOnline;
        
        #endregion

        #region ControllerModeProp, CurrCntrlMode

        /// <summary>
        /// PropDescriptor for the current mode of the controller.
        /// </summary>
        public PropDescriptor<DisplayedMode> ControllerModeProp
        {
            get
            {
                if (this.controllerModeProp == null)
                {
                    this.controllerModeProp = new PropDescriptor<DisplayedMode>(this)
                    {
                        Text = PresentationAndUIRes.PresentationAndUIControllerModeCaption,
                        ValueRangeType = RangeType.None,       // CCW Java presenter only - don't want a fixed set of strings
                        IsReadOnly = true                      // Writes need special actions per new CCW Spec
                    };
                    this.ControllerModeProp.SetMappedValueRange(
                        DisplayedMode.NotAvailable, PresentationAndUIRes.PresentationAndUINotAvailableRangeValue,
                        DisplayedMode.NotKnown, PresentationAndUIRes.PresentationAndUINotKnownRangeValue,      // Note this really means offline here
                        DisplayedMode.Download, PresentationAndUIRes.ConnectionControllerModeDownloadRangeValue,
                        DisplayedMode.Program, PresentationAndUIRes.PresentationAndUIProgramRangeValue,
                        DisplayedMode.ProgramRemote, PresentationAndUIRes.ConnectionControllerModeProgramRemoteRangeValue,
                        DisplayedMode.Run, PresentationAndUIRes.PresentationAndUIRunRangeValue,
                        DisplayedMode.RunRemote, PresentationAndUIRes.ConnectionControllerModeRunRemoteRangeValue);
                }
                return this.controllerModeProp;
            }
        }
        private PropDescriptor<DisplayedMode> controllerModeProp;

        #endregion

        #region SoftSwitchProp, CurrSoftSwitch

        /// <summary>
        /// PropDescriptor for the current soft switch mode of the controller.
        /// </summary>
        public PropDescriptor<SoftSwitch> SoftSwitchProp
        {
            get
            {
                if (this.softSwitchProp == null)
                {
                    this.softSwitchProp = new PropDescriptor<SoftSwitch>(this)
                    {
                        Text = PresentationAndUIRes.ConnectionSoftSwitchCaption,
                        ValueRangeType = RangeType.None,       // CCW Java presenter only - don't want a fixed set of strings
                    };
                    this.SoftSwitchProp.SetMappedValueRange(
                        SoftSwitch.Program, PresentationAndUIRes.PresentationAndUIProgramRangeValue,
                        SoftSwitch.Run, PresentationAndUIRes.PresentationAndUIRunRangeValue);
                }
                return this.softSwitchProp;
            }
        }
        private PropDescriptor<SoftSwitch> softSwitchProp;

        #endregion

        #region MajorFaultStatusProp, MajorFaultStatus

        /// <summary>
        /// PropDescriptor for the major fault status.
        /// </summary>
        public PropDescriptor<MajorFaultState> MajorFaultStatusProp
        {
            get
            {
                if (this.majorFaultStatusProp == null)
                {
                    this.majorFaultStatusProp = new PropDescriptor<MajorFaultState>(this)
                    {
                        Text = PresentationAndUIRes.ConnectionMajorFaultStatusCaption,     // "Major Fault Status",
                        IsReadOnly = true,     // Writes need special actions per new CCW Spec
                        ValueRangeType = RangeType.None,       // CCW Java presenter only - don't want a fixed set of strings

                        RawDefaultValue = MajorFaultState.OK
                    };
                    this.MajorFaultStatusProp.SetMappedValueRange(
                        MajorFaultState.OK, PresentationAndUIRes.ConnectionMajorFaultStatusOKRangeValue,
                        MajorFaultState.Faulted, " " + PresentationAndUIRes.PresentaionAndUIFaultedRangeValue + " ",
                        MajorFaultState.NotAvailable, PresentationAndUIRes.PresentationAndUINotAvailableRangeValue,
                        MajorFaultState.Unknown, PresentationAndUIRes.PresentationAndUINotKnownRangeValue);
                }
                return this.majorFaultStatusProp;
            }
        }
        private PropDescriptor<MajorFaultState> majorFaultStatusProp;

        #endregion

        #region UserActionProp, UserAction

        /// <summary>
        /// PropDescriptor for the current user action.
        /// </summary>
        public PropDescriptor<UserAction> UserActionProp
        {
            get
            {
                if (this.userActionProp == null)
                {
                    this.userActionProp = new PropDescriptor<UserAction>(this)
                    {
                        Text = PresentationAndUIRes.ConnectionUserActionCaption,   // "User Action",
                        IsReadOnly = true,     // Writes need special actions per new CCW Spec
                        ValueRangeType = RangeType.None,       // CCW Java presenter only - don't want a fixed set of strings

                        RawDefaultValue = UserAction.None
                    };
                    this.UserActionProp.SetMappedValueRange(
                        UserAction.None, String.Empty,
                        UserAction.Downloading, PresentationAndUIRes.ConnectionUserActionDownloadingRangeValue,   // "Downloading",
                        UserAction.Uploading, PresentationAndUIRes.ConnectionUserActionUploadingRangeValue,        // "Uploading",
                        UserAction.Online, PresentationAndUIRes.ConnectionUserActionOnlineChangeRangeValue,        // "Online Change",
                        UserAction.Configuring, PresentationAndUIRes.ConnectionUserActionBuildingRangeValue);      // "Building"
                }
                return this.userActionProp;
            }
        }
        private PropDescriptor<UserAction> userActionProp;

        #endregion

        #region IsRemoteLCDConfigProp

        /// <summary>
        /// PropDescriptor for whether remote lcd is configured.
        /// </summary>
        public PropDescriptor<bool> IsRemoteLCDConfigProp
        {
            get
            {
                return this.isRemoteLCDConfigProp ?? (this.isRemoteLCDConfigProp = new PropDescriptor<bool>(this)
                    {
                        Text = "Is Remote LCD Configured",
                        IsReadOnly = true,      // Prevent the Java GUI from trying to set this directly
                    });
            }
        }
        private PropDescriptor<bool> isRemoteLCDConfigProp;

        #endregion

        #region IsBusyProp, IsBusy

        /// <summary>
        /// PropDescriptor for whether the controller is busy.
        /// </summary>
        public PropDescriptor<bool> IsBusyProp
        {
            get
            {
                if (this.isBusyProp == null)
                {
                    this.isBusyProp = new PropDescriptor<bool>(this)
                    {
                        Text = "Is Busy",
                        IsReadOnly = true,      // Prevent the Java GUI from trying to set this directly
                    };
                }
                return this.isBusyProp;
            }
        }
        private PropDescriptor<bool> isBusyProp;

        #endregion IsBusyProp, IsBusy

        #region configTargetProp

        /// <summary>
        /// PropDescriptor for which config solution is in use.
        /// </summary>
        public PropDescriptor<ConfigTarget> ConfigTargetProp
        {
            get
            {
                if (this.configTargetProp == null)
                {
                    this.configTargetProp = new PropDescriptor<ConfigTarget>(this)
                    {
                        Text = PresentationAndUIRes.ConnectionConfigTargetCaption,
                        ValueRangeType = RangeType.None,       // CCW Java presenter only - don't want a fixed set of strings
                    };
                    this.ConfigTargetProp.SetMappedValueRange(
                        ConfigTarget.Online, PresentationAndUIRes.ConnectionConfigTargetOnlineRangeValue,
                        ConfigTarget.Simulator, PresentationAndUIRes.ConnectionConfigTargetSimulatorRangeValue);
                }
                return this.configTargetProp;
            }
        }
        private PropDescriptor<ConfigTarget> configTargetProp;

        #endregion configTargetProp

        #region TargetNameProp

        /// <summary>
        /// PropDescriptor for which config solution is in use.
        /// </summary>
        public PropDescriptor<string> TargetNameProp
        {
            get
            {
                if (this.targetNameProp == null)
                {
                    this.targetNameProp = new PropDescriptor<string>(this)
                    {
                        Text = "Target Name",
                        IsReadOnly = true,      // Prevent the Java GUI from trying to set this directly
                    };
                }
                return this.targetNameProp;
            }
        }
        private PropDescriptor<string> targetNameProp;

        #endregion TargetNameProp

        #endregion

        #region Presentation Actions

        #region ToggleOnlineAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to toggle online/offline.
        /// </summary>
        public ActionDescriptor ToggleOnlineAction
        {
            get
            {
                return this.toggleOnlineAction
                    ?? (this.toggleOnlineAction = new ActionDescriptor(this, "Toggle Online/Offline")
                        {
                            Action = () =>
                            {
                                // Going offline first asks about pending run-mode changes. When
                                // BuildPendingChangeMessage returns empty or whitespace, it
                                // disconnects with no prompt.
                                if (this.IsOnline)
                                {
                                    var ctlr = ConnectedController.Instance;
                                    var previousImageInfo = Micro800Utility.GetPreviousCompiledImageInfo();
                                    var currentImageInfo = Micro800Utility.GetCompiledImageInfo();
                                    var runningImageInfo = ctlr.RunningImageInfo;

                                    string prompt = RmdFacade.BuildPendingChangeMessage(PresentationAndUIRes.DisconnectActionMessage, ctlr, previousImageInfo, 
                                        currentImageInfo, runningImageInfo);

                                    if ( !string.IsNullOrWhiteSpace ( prompt ) )
                                    {
                                        //Bring up the dialog box, and if the user says no, do nothing and exit.
                                        if ( CCWMessageBox.Show ( prompt, PresentationAndUIRes.DisconnectActionTitle,
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) == DialogResult.No )
                                        {
                                            // If the user answers No, the action stays online and
                                            // RMC mode is left untouched.
                                            return null;
                                        }
                                        // Once the user confirms, RMC mode is exited before
                                        // disconnecting so the pending-change session does not
                                        // outlive the connection.
                                        RmdFacade.ExitRmcMode(false, true);
                                    }

                                    ConnectionPresenter.Logger.DebugFormat(
                                        "Executing ToggleOnlineAction (go offline).");
                                    ConnectedController.Instance.GoOffline();
                                }
                                else
                                {
                                    ConnectionPresenter.Logger.DebugFormat(
                                        "Executing ToggleOnlineAction (go online).");
                                    ConnectedController.Instance.GoOnline(UserAction.None);
                                }
                                return null;
                            }
                        });
            }
        }
        private ActionDescriptor toggleOnlineAction;

        #endregion ToggleOnlineAction

        #region UploadAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to upload
        /// the project from the controller.
        /// </summary>
        public ActionDescriptor UploadAction
        {
            get
            {
                return this.uploadAction
                    ?? (this.uploadAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionUploadCaption)
                        {
                            Action = () =>
                            {
                                if (CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) is ICCWShellUtilities)
                                {
                                    Micro800Utility.ExecuteUpload(false);
                                }
                                return null;
                            },
                            IsAvailable = (this.IsOnline && !this.CurrStateDisplay.IsBusy)
                        });
            }
        }
        private ActionDescriptor uploadAction;

        #endregion UploadAction

        #region DownloadAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to download
        /// the configured project onto the controller.
        /// </summary>
        public ActionDescriptor DownloadAction
        {
            get
            {
                return this.downloadAction
                    ?? (this.downloadAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionDownloadCaption)
                        {
                            Action = () =>
                            {
                                Micro800Utility.ExecuteDownload();
                                return null;
                            },
                            IsAvailable = (this.IsOnline && !this.CurrStateDisplay.IsBusy)
                        });
            }
        }
        private ActionDescriptor downloadAction;

        #endregion DownloadAction

        #region ShowVariablesAction
        
        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to show the device variable editor.
        /// </summary>
        public ActionDescriptor ShowVariablesAction
        {
            get
            {
                return this.showVariablesAction
                    ?? (this.showVariablesAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionVariablesCaption)
                        {
                            Action = () =>
                            {
                                ConnectionPresenter.Logger.DebugFormat("Executing ShowVariablesAction (not yet implemented).");
                                return null;
                            }
                        });
            }
        }
        private ActionDescriptor showVariablesAction;

        #endregion ShowVariablesAction

        #region ProgramAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to show the device variable editor.
        /// </summary>
        public ActionDescriptor ProgramAction
        {
            get
            {
                return this.programAction
                    ?? (this.programAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionVariablesCaption)
                    {
                        Action = () =>
                        {
                            ConnectionPresenter.Logger.DebugFormat("Executing ShowVariablesAction (not yet implemented).");
                            return null;
                        }
                    });
            }
        }
        private ActionDescriptor programAction;

        #endregion ProgramAction

        #region AxisMonitorAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to show the axis monitor editor.
        /// </summary>
        public ActionDescriptor AxisMonitorAction
        {
            get
            {
                return this.axisMonitorAction
                    ?? (this.axisMonitorAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionConfigAxisMonitorCaption)
                    {
                        Action = () =>
                        {
                            ToolWindowPane axisToolWindow = CCWBridgeManager.Instance.GetValue(
                                CCWBridgeManagerConstants.MotionToolWindow) as ToolWindowPane;
                            if (axisToolWindow != null)
                            {
                                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)axisToolWindow.Frame).Show());
                                // The axis selection is cleared after the window is shown, so the
                                // monitor opens with no axis chosen.
                                CommonDiagnoseFunction.AxisMonitorSelectedAxisName = String.Empty;
                            }
                            return null;
                        },
                        IsAvailable = true
                    });
            }
        }
        private ActionDescriptor axisMonitorAction;


        public bool IsAxisMonitorEnabled()
        {
            // The axis monitor needs the device to support it, an active debug session, and at
            // least one configured axis.
            if (SuperTDB.Instance.IsAxisMonitorSupported && ConnectedController.Instance.Debugging && MotionConfigPresenter.Instance.NumOfConfiguredAxis > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsDiagnoseBtnEnable()
        {
            // The diagnose button needs a live connection as well as the presenter's online flag.
            if (!ConnectedController.Instance.IsConnected())
            {
                return false;
            }
            return this.IsOnline;
        }

        public bool InDebugMode()
        {
            return ConnectedController.Instance.Debugging;
        }
        #endregion AxisMonitorAction

        #region SecureAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the secure command.
        /// </summary>
        public ActionDescriptor SecureAction
        {
            get
            {
                return this.secureAction
                    ?? (this.secureAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionConfigSecureCaption)
                    {
                        Action = () =>
                        {
                            ConnectionPresenter.Logger.DebugFormat("Executing SecureAction.");
                            return null;
                        },
                        IsAvailable = true
                    });
            }
        }
        private ActionDescriptor secureAction;

        #endregion SecureAction

        #region DiagnosesAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the diagnose command.
        /// </summary>
        public ActionDescriptor DiagnosesAction
        {
            get
            {
                return this.diagnoseAction
                    ?? (this.diagnoseAction = new ActionDescriptor(this, PresentationAndUIRes.ConnectionConfigDiagnoseCaption)
                    {
                        Action = () =>
                        {
                            ConnectionPresenter.Logger.DebugFormat("Executing DiagnoseAction.");
                            return null;
                        },
                        IsAvailable = true
                    });
            }
        }
        private ActionDescriptor diagnoseAction;

        #endregion DiagnosesAction

        #region NetworkDiagnoseAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to show the network diagnostics.
        /// </summary>
        public ActionDescriptor NetworkDiagnoseAction
        {
            get
            {
                return this.networkDiagnoseAction
                    ?? (this.networkDiagnoseAction = new ActionDescriptor(this, PresentationAndUIRes.Micro800ToolBarMenuDiagnoseItemCaption)
                    {
                        Action = () =>
                        {
                            this.ShowDiagnoseControl(DiagnosePortType.Network);
                            return null;
                        },
                        IsAvailable = true
                    });
            }
        }
        private ActionDescriptor networkDiagnoseAction;

        #endregion NetworkDiagnoseAction

        #region FaultsDiagnoseAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to show the fault diagnostics.
        /// </summary>
        public ActionDescriptor FaultDiagnoseAction
        {
            get
            {
                return this.faultDiagnoseAction
                    ?? (this.faultDiagnoseAction = new ActionDescriptor(this, PresentationAndUIRes.Micro800ToolBarMenuFaultsItemCaption)
                    {
                        Action = () =>
                        {
                            this.ShowDiagnoseControl(DiagnosePortType.Faults);
                            return null;
                        },
                        IsAvailable = true
                    });
            }
        }
        private ActionDescriptor faultDiagnoseAction;

        #endregion FaultsDiagnoseAction

        #region ControllerDiagnoseAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to show the controller diagnostics.
        /// </summary>
        public ActionDescriptor ControllerDiagnoseAction
        {
            get
            {
                return this.controllerDiagnoseAction
                    ?? (this.controllerDiagnoseAction = new ActionDescriptor(this, PresentationAndUIRes.Micro800ToolBarMenuControllerItemCaption)
                    {
                        Action = () =>
                        {
                            this.ShowDiagnoseControl(DiagnosePortType.Controller);
                            return null;
                        },
                        IsAvailable = true
                    });
            }
        }
        private ActionDescriptor controllerDiagnoseAction;

        #endregion ControllerDiagnoseAction

        #region SetPasswordAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to set the 
        /// controller password.
        /// </summary>
        public ActionDescriptor SetPasswordAction
        {
            get
            {
                return this.setPasswordAction 
                    ?? (this.setPasswordAction = new ActionDescriptor(
                       this, PresentationAndUIRes.SecureMenu_SetPasswordCaption)
                       {
                           Action = () =>
                           {
                               Logger.DebugFormat("Executing SetPasswordAction.");
                               var controller = ConnectedController.Instance;
                               if (controller != null)
                               {
                                   controller.StartSetPassword();
                               }
                               return null;
                           },
                           IsAvailable = true
                       });
            }
        }
        private ActionDescriptor setPasswordAction;

        #endregion

        #region ChangePasswordAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to change the 
        /// controller password.
        /// </summary>
        public ActionDescriptor ChangePasswordAction
        {
            get
            {
                return this.changePasswordAction 
                    ?? (this.changePasswordAction = new ActionDescriptor(
                        this, PresentationAndUIRes.SecureMenu_ChangePasswordCaption)
                        {
                            Action = () =>
                            {
                                Logger.DebugFormat("Executing ChangePasswordAction.");
                                var controller = ConnectedController.Instance;
                                if (controller != null)
                                {
                                    controller.StartChangePassword();
                                }
                                return null;
                            },
                            IsAvailable = true
                        });
            }
        }
        private ActionDescriptor changePasswordAction;

        #endregion

        #region ClearPasswordAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command to clear the 
        /// controller password.
        /// </summary>
        public ActionDescriptor ClearPasswordAction
        {
            get
            {
                return this.clearPasswordAction 
                    ?? (this.clearPasswordAction = new ActionDescriptor(
                        this, PresentationAndUIRes.SecureMenu_ClearPasswordCaption)
                        {
                            Action = () =>
                            {
                                Logger.DebugFormat("Executing ClearPasswordAction.");
                                var controller = ConnectedController.Instance;
                                if (controller != null)
                                {
                                    controller.StartClearPassword();
                                }
                                return null;
                            },
                            IsAvailable = true
                        });
            }
        }
        private ActionDescriptor clearPasswordAction;

        #endregion

        #region CommunicationAccessAction

        /// <summary>
        /// ActionDescriptor, ala Presentation Model design pattern, for the command 
        /// to show the Communications Access Window.
        /// </summary>
        public ActionDescriptor CommunicationAccessAction
        {
            get
            {
                return this._communicationAccessAction
                    ?? (this._communicationAccessAction = new ActionDescriptor(
                        this, PresentationAndUIRes.SecureMenu_CommunicationAccessCaption)
                        {
                            Action = () =>
                            {
                                Logger.DebugFormat("Executing Communication Access Action.");
                                if (SELDALOR.CCWShellUtilities.CCWShellUtilities.Instance != null)
                                {
                                    bool accessEnabled = false;
                                    bool accessChecked = false;
                                    ConfigPresenterUtilities.GetColumnVisibility(out accessEnabled, out accessChecked);
                                    Micro800Utility.ShowCommunicationAccessWindow(accessEnabled, accessChecked);
                                }
                                return null;
                            },
                            IsAvailable = true
                        });
            }
        }
        private ActionDescriptor _communicationAccessAction;

        #endregion

        #endregion Presentation Actions

        #region Private fields and properties

        /// <summary>
        /// Local data structure keeping track of the current status of the controller, expressed in
        /// terms of enums used by this presenter.
        /// </summary>
        private ControllerState CurrControllerState
        {
            get;
            set;
        }

        /// <summary>
        /// Local data structure keeping track of the currently-displayed state of the controller, expressed in
        /// terms of things that can be shown on the GUI (using PropDescriptor properties).
        /// </summary>
        private ControllerStateDisplayValues CurrStateDisplay
        {
            get;
            set;
        }

        #endregion Private fields and properties

        #region Monitoring (event handlers) and updating the GUI

        /// <summary>
        /// Initializes event handlers so we can monitor for state changes.
        /// </summary>
        private void InitializeMonitors()
        {
            // The handlers are subscribed before the initial values are read, so a change that
            // arrives between the two steps is not lost. Dispose removes exactly this same set.
            ConnectedController.Instance.IsOnlineChanged += this.Controller_IsOnlineChanged;
            ConnectedController.Instance.IsDebugModeChanged += this.Controller_IsDebugModeChanged;
            ConnectedController.Instance.ControllerStateChanged += this.Controller_ControllerStateChanged;
            ConnectedController.Instance.ConfigSolutionTargetChanged += this.Controller_ConfigSolnTargetChanged;
            ConnectedController.Instance.PropertyChanged += this.Controller_PropertyChanged;

            DeviceInfo.Instance.ConfigurationRefreshed += this.DeviceInfo_ConfigurationRefreshed;
            DeviceInfo.Instance.IsWorkingConfigDirtyChanged += this.DeviceInfo_IsWorkingConfigDirtyChanged;
            RmdFacade.Subscribe<RmdModeChangedEventArgs>(RmdEventTypes.Mode, this.RmdModeChanged);
            
            // The lock keeps an early ControllerStateChanged event, already subscribed above, from
            // interleaving with this initial seeding of the online flag and state.
            lock (this.syncLock)
            {
                // Do this manually, in case Javascript hasn't yet loaded when we set it.
                this.IsOnline = ConnectedController.Instance.IsOnline;

                // Do this manually, in case Javascript hasn't yet loaded when we set it.
                this.SetControllerState(ConnectedController.Instance.ControllerState);
            }

            // SetTarget does nothing while DeviceInfo has no controller. Target properties then
            // stay unset until ConfigSolutionTargetChanged fires.
            this.SetTarget(ConnectedController.Instance.CurrentConfigSolutionTarget);
            // This ends with the action states reflecting the seeded values rather than the
            // descriptor defaults.
            this.UpdateActionAvailability();
        }

        private void Controller_IsOnlineChanged(object sender, EventArgs e)
        {
            Logger.DebugFormat("Handling Micro800ConnectedController.IsOnlineChanged...");

            this.IsOnline = ConnectedController.Instance.IsOnline;
            // Diagnose availability follows the connection, so it is refreshed along with the
            // online flag.
            DiagnosesAction.IsAvailable = this.IsDiagnoseBtnEnable();
        }

        /// <summary>
        /// Enables/disables controller actions when RMD mode has changed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">The <see cref="RmdModeChangedEventArgs"/> for the current event.</param>
        private void RmdModeChanged(object sender, RmdModeChangedEventArgs e)
        {
            this.UpdateActionAvailability();
        }

        /// <summary>
        /// Updates our internal data when the controller is toggled in and out of debug mode.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">The <see cref="DebugChangeArgs"/> for the current event.</param>
        private void Controller_IsDebugModeChanged(object sender, EventArgs e)
        {
            Logger.DebugFormat("Handling Micro800ConnectedController.IsDebugModeChanged...");
            // Axis monitor availability depends on Debugging, so it is refreshed on every debug
            // toggle, even when the event args are not DebugChangeArgs.
            AxisMonitorAction.IsAvailable = this.IsAxisMonitorEnabled();
            DiagnosesAction.IsAvailable = this.IsDiagnoseBtnEnable();
            DebugChangeArgs debugChangeArgs = e as DebugChangeArgs;
            if (debugChangeArgs == null)
            {
                return;
            }

            IRmdStatusQuerier q = RmdFacade.GetRmdStatusQuerier();
            if (q == null)
            {
                return;
            }
            // While an accept/cancel is running, a debug toggle comes from the reset that follows
            // the accept/cancel. RMD mode is left alone and a later project update restores a
            // consistent state.
            if (q.IsExecutingZalveliaAcceptCancel())
            {
                //Switching the value of project settings -> debug requires reset.
                //Don't modify the RMD mode -- once the reset is complete, we'll get a subsequent request to modify the project,
                //which will lead to a consistent state.
                return;
            }
            
            // RMC test mode is only left when debugging stops. Starting debugging does not change
            // RMD mode here.
            if (!debugChangeArgs.IsDebug)
            {
                // We just stopped debugging
                if (RmdFacade.IsInRmc())
                {
                    RmdFacade.ExitRmcTestMode();    // no messages - user already saw info message on debugger
                }
            }
        }

        /// <summary>
        /// Updates our internal data (and GUI events) as the state of the controller changes.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">A ControllerStateChange representing the new state.</param>
        private void Controller_ControllerStateChanged(object sender, EventArgs e)
        {
            lock (this.syncLock)
            {
                Logger.DebugFormat("Handling Controller.ControllerStateChanged...");

                // The cast result is used without a null check, so this event must always carry a
                // ControllerStateChange.
                ControllerStateChange ctlrStateChange = e as ControllerStateChange;

                // Logging happens inside the lock so the log order matches the order in which
                // states are applied.
                Logger.DebugFormat("State: {0} | {1} | {2} | {3}", 
                    ctlrStateChange.CurrentOperatingState, ctlrStateChange.CurrentUserAction, 
                    ctlrStateChange.IsRemote ? "Is Remote" : "Not Remote", ctlrStateChange.CurrentControllerMode);

                this.SetControllerState(ctlrStateChange);
            }
        }

        /// <summary>
        /// Updates our internal data (and GUI events) as the selected config solution changes,
        /// between online live controller and simulator.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">The event data holding the selected target.</param>
        private void Controller_ConfigSolnTargetChanged(object sender, SelectedTargetChangeEventArgs e)
        {
            this.SetTarget(e.TargetSelectedObject);
        }

        /// <summary>
        /// Updates our internal data when the controller's DeviceInfo information changes.  Initiator
        /// may be this presenter or others.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">The event data.</param>
        private void DeviceInfo_ConfigurationRefreshed(object sender, EventArgs e)
        {
            // The target name is refreshed from the catalog ID whenever the configuration reloads,
            // even while the simulator is the target. GetRawValue still reports the simulator name
            // in that case.
            this.ChangeValue<string>(this.TargetNameProp,
                DeviceInfo.Instance.Controller.CatalogID, DeviceInfo.Instance);

            this.UpdateActionAvailability();
        }

        /// <summary>
        /// Updates our internal data when the controller's DeviceInfo information indicates that
        /// documents in the controller and on disk are out of sync.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">The event data.</param>
        private void DeviceInfo_IsWorkingConfigDirtyChanged(object sender, EventArgs e)
        {
            this.UpdateActionAvailability();
        }

        /// <summary>
        /// Updates actions when controller's download/upload enable states change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Controller_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the two enable flags affect actions. Other controller property changes are
            // ignored, so availability is not recomputed on every notification.
            if ((e.PropertyName == "EnableUpload") || (e.PropertyName == "EnableDownload"))
            {
                this.UpdateActionAvailability();
            }
        }

        /// <summary>
        /// Queries the current value of an indicated property descriptor and returns
        /// it in raw form.
        /// </summary>
        /// <param name="propDesc">The property descriptor to get the value for.  Must
        /// refer to one of this presenter's Props.</param>
        /// <returns>The actual, non-wrapped, (possibly) mapped value of the indicated property.</returns>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            // Descriptors not matched below fall through to the base class, so a new property
            // needs its own branch here.
            object retValue = null;

            bool found = false;
            if (propDesc == this.IsOnlineProp)
            {
                retValue = this.IsOnline;
                found = true;
            }
            else if (propDesc == this.ControllerModeProp)
            {
                // CurrStateDisplay is set by SetControllerState. It must be non-null before these
                // branches are asked for a value.
                retValue = this.CurrStateDisplay.ControllerMode;
                found = true;
            }
            else if (propDesc == this.SoftSwitchProp)
            {
                retValue = this.CurrStateDisplay.SoftSwitch;
                found = true;
            }
            else if (propDesc == this.MajorFaultStatusProp)
            {
                retValue = this.CurrStateDisplay.MajorFault;
                found = true;
            }
            else if (propDesc == this.IsBusyProp)
            {
                retValue = this.CurrStateDisplay.IsBusy;
                found = true;
            }
            else if (propDesc == this.UserActionProp)
            {
                retValue = this.CurrStateDisplay.UserAction;
                found = true;
            }
            else if (propDesc == this.ConfigTargetProp)
            {
                // ConfigTarget has only two members. Any other controller target throws rather
                // than displaying a wrong value.
                switch (ConnectedController.Instance.CurrentConfigSolutionTarget)
                {
                    case ConfigSolutionsTarget.LiveController:
                        retValue = ConfigTarget.Online;
                        break;
                    case ConfigSolutionsTarget.Simulator:
                        retValue = ConfigTarget.Simulator;
                        break;
                    default:
                        throw new NotSupportedException("Unsupported target: " + ConnectedController.Instance.CurrentConfigSolutionTarget.ToString());
                }
                found = true;
            }
            else if (propDesc == this.TargetNameProp)
            {
                switch (ConnectedController.Instance.CurrentConfigSolutionTarget)
                {
                    case ConfigSolutionsTarget.LiveController:
                        retValue = DeviceInfo.Instance.Controller.CatalogID;
                        break;
                    case ConfigSolutionsTarget.Simulator:
                        retValue = PresentationAndUIRes.ConnectionConfigTargetSimulatorRangeValue;
                        break;
                    default:
                        throw new NotSupportedException("Unsupported target: " + ConnectedController.Instance.CurrentConfigSolutionTarget.ToString());
                }
                found = true;
            }
            else if ( propDesc == this.IsRemoteLCDConfigProp )
            {
                retValue = this.GetRemoteLCDConfigStatus();
                found = true;
            }

            // If the prop wasn't found above, let our base class have a chance...
            if (!found)
            {
                retValue = base.GetRawValue(propDesc);
            }

            return retValue;
        }

        /// <summary>
        /// Sets the current value of an indicated property descriptor to the value in the "data model."
        /// Note this only changes the data model, not the GUI's displayed value -- GUI will be updated
        /// via a call to GetValue later.
        /// </summary>
        /// <param name="value">The new value (already mapped and wrapped).</param>
        /// <param name="initiator">The presenter requesting the change.  If this presenter (the controller),
        /// then this ChangeValue call stems from an internal change.  If not null, indicates the call stems
        /// from a user action.</param>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            // Only mode changes pushed by the controller itself are checked here; a mode change
            // from any other initiator skips this block and is handed to the base class below.
            if ((value.PropDesc == this.ControllerModeProp) && (initiator == ConnectedController.Instance))
            {
                DisplayedMode newMode = (DisplayedMode)value.Value;

                if (newMode == DisplayedMode.Download)
                {
                    // The current-value check makes this fire once, on the transition into
                    // Download, not on every repeated Download report while already in that mode.
                    if (ConnectedController.Instance.Debugging && (this.ControllerModeProp.GetCurrValue() != newMode))
                    {
                        // Special-case: controller has entered download mode externally, so take us offline too.
                        ConnectionPresenter.Logger.DebugFormat("Stop debugging when controller is in download mode.");
                        
                        // GoOffline and the message box run on a pool thread so this change
                        // notification returns at once and the modal box does not block the
                        // caller; the pool thread then shows the box itself.
                        ThreadPool.QueueUserWorkItem(o =>
                            {
                                ConnectedController.Instance.GoOffline();
                                CCWMessageBox.Show(SELDALOR.Micro800.Globalization.ControllerStatusRes.ConnectionLostMessage,
                                    SELDALOR.Micro800.Globalization.ControllerStatusRes.ConnectionLostCaption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            });
                    }
                }
            }

            // A soft-switch change that did not come from the controller is a user request. It is
            // turned into a controller command and never stored through the base class; the
            // controller later reports the new mode back through SetControllerState.
            if (value.PropDesc == this.SoftSwitchProp && (initiator != ConnectedController.Instance))
            {
                DialogResult dialogResult = DialogResult.OK;
                string msgStringOnSoftSwitchChange = PresentationAndUIRes.ConnectionPresenterChangeControllerModeMessage;
                // The confirmation appears only when the requested switch differs from the
                // displayed one. Picking the current value again goes straight to the command with
                // dialogResult left at OK.
                if ((SoftSwitch)this.GetValue(this.SoftSwitchProp).Value != (SoftSwitch)value.Value)
                {
                    dialogResult = MessageBox.Show(string.Format(msgStringOnSoftSwitchChange, this.GetValue(this.SoftSwitchProp).ToString(), value.ToString()), "Connected Components Workbench",
                                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                }
                
                if (dialogResult == DialogResult.OK)
                {
                    // Only Program and Run issue a command. Any other SoftSwitch value, or a
                    // Cancel in the dialog, falls out with nothing changed.
                    switch ((SoftSwitch)value.Value)
                    {
                        case SoftSwitch.Program:
                            Logger.DebugFormat("Setting controller mode:  Program (Remote)");
                            ConnectedController.Instance.ProgramMode();
                            return;
                        case SoftSwitch.Run:
                            Logger.DebugFormat("Setting controller mode:  Run (Remote)");
                            ConnectedController.Instance.RunMode();
                            return;
                    }
                }
            }
            else
            {
                // Every property other than the soft switch, including ControllerModeProp once the
                // download check above has run, is stored by the base class.
                base.ChangeValue(value, initiator);
            }
        }

        /// <summary>
        /// Queried when the presenter receives a change event to determine whether the system should take
        /// the time to redraw the GUI.
        /// </summary>
        /// <returns>True if the GUI may need to be redrawn.</returns>
        protected override bool OkToUpdateGui()
        {
            // GUI redraws are held back until DeviceInfo reports its state data ready.
            return DeviceInfo.Instance.IsDevInfoStateDataReady;
        }

        #endregion Monitoring (event handlers) and updating the GUI

        /// <summary>
        /// Called anytime any actions are potentially changed.  This lets the actions
        /// determine their own availability.
        /// </summary>
        private void UpdateActionAvailability()
        {
            ConnectedController ctlr = ConnectedController.Instance;

            bool isOnline = ctlr.IsConnected();

            // Some actions are only available if we're online and it's a controller that supports them.
            bool deviceSupportsAuthentication = ctlr.ConnectedDeviceSupportsAuthentication;
            // Password protection counts only when the device supports authentication, so the Set
            // action and the Change/Clear actions are never offered together.
            bool controllerIsPasswordProtected = deviceSupportsAuthentication && ctlr.ConnectedDeviceIsPasswordProtected;
            // Download and upload are offered only when the controller allows them, the displayed
            // state is not busy, and no run-mode download session is active.
            this.DownloadAction.IsAvailable = ConnectedController.Instance.EnableDownload && !this.CurrStateDisplay.IsBusy && !RmdFacade.GetRmdStatusQuerier().IsInRmd();

            this.UploadAction.IsAvailable = ConnectedController.Instance.EnableUpload && !this.CurrStateDisplay.IsBusy && !RmdFacade.GetRmdStatusQuerier().IsInRmd();

            this.SetPasswordAction.IsAvailable = deviceSupportsAuthentication && !controllerIsPasswordProtected && isOnline;
            this.ChangePasswordAction.IsAvailable = deviceSupportsAuthentication && controllerIsPasswordProtected && isOnline;
            this.ClearPasswordAction.IsAvailable = deviceSupportsAuthentication && controllerIsPasswordProtected && isOnline;

            // Communication access is offered only while disconnected with a known controller.
            if (isOnline || DeviceInfo.Instance.Controller == null)
            {
                this.CommunicationAccessAction.IsAvailable = false;
            }
            else if (DeviceInfo.Instance.Controller == null)
            {
                this.CommunicationAccessAction.IsAvailable = false;
            }
            else
            {
                this.CommunicationAccessAction.IsAvailable = SuperTDB.Instance.IsCommunicationAccessSupported;
            }

            // The Secure menu is enabled when at least one of its sub-actions is enabled, so it
            // must be recomputed after all of them.
            this.SecureAction.IsAvailable = this.CommunicationAccessAction.IsAvailable ||
                        this.ChangePasswordAction.IsAvailable || this.SetPasswordAction.IsAvailable ||
                        this.ClearPasswordAction.IsAvailable;
            AxisMonitorAction.IsAvailable = this.IsAxisMonitorEnabled();
            DiagnosesAction.IsAvailable = this.IsDiagnoseBtnEnable();
            // Network diagnostics need both a live connection and diagnostic support from
            // CommonDiagnoseFunction.
            NetworkDiagnoseAction.IsAvailable = isOnline && IsNetworkDiagnoseAvailable();

            // The command UI is refreshed last so the shell picks up every availability flag set
            // above.
            Micro800Utility.UpdateCommandUI(true);
        }

        /// <summary>
        /// Checks whether communication diagnostics are available.
        /// </summary>
        /// <returns>true: available; false: not available</returns>
        private bool IsNetworkDiagnoseAvailable()
        {
            return CommonDiagnoseFunction.IsCommunicationDiagnoseAvailable();
        }

        #region RemoteLCD helper

        /// <summary>
        /// Checks if Remote LCD is configured
        /// </summary>
        /// <returns>true if Remote LCD is configured</returns>
        private bool GetRemoteLCDConfigStatus()
        {
            bool status = false;
            RemoteLCDConfig remoteLcdConfig = DeviceInfo.Instance.FindObject(
                    SuperTDBConstants.GUID_RemoteLCDConfig, ushort.MaxValue) as RemoteLCDConfig;
            if (remoteLcdConfig != null)
            {
                status = remoteLcdConfig.UserConfigured;
            }

            return status;
        }

        #endregion

        #region Helper functions for monitoring

        /// <summary>
        /// Sets internal data for the current controller.  Invoked as a result of a controller change -- internally,
        /// changes get applied separately via the GUI.
        /// </summary>
        /// <param name="stateChange">The new controller state.</param>
        private void SetControllerState(IControllerStateChange stateChange)
        {
            // When going offline with no state ever recorded there is nothing to rebuild from.
            // This early return also skips the UpdateActionAvailability call at the end of this
            // method.
            if (stateChange == null && this.CurrControllerState == null)
            {
                // Nothing to do
                return;
            }

            // A null stateChange means the online flag changed (see the IsOnline setter). The last
            // known state is then carried forward with the new online flag rather than dropped.
            this.CurrControllerState = 
                stateChange != null
                    ? new ControllerState(this.IsOnline, stateChange)
                    : new ControllerState(this.IsOnline, this.CurrControllerState);

            // The indexer assumes every ControllerState combination has an entry in the lookup
            // table, so a new mode or user action needs a row there or this lookup fails.
            ControllerStateDisplayValues newDisp = ControllerStateDisplayValues.Lookup[this.CurrControllerState];

            ConnectionPresenter.Logger.DebugFormat(String.Format("Display: {0} | {1} | {2} | {3} | {4}",
                newDisp.MajorFault, newDisp.UserAction, newDisp.ControllerMode, newDisp.SoftSwitch, newDisp.IsBusy ? "busy" : "not busy"));

            // The five properties are pushed only when the displayed combination really changes,
            // which stops repeated identical controller reports from redrawing the GUI.
            // CurrStateDisplay is null until the first call.
            if (this.CurrStateDisplay == null || !this.CurrStateDisplay.Equals(newDisp))
            {
                // These updates name the controller as initiator so ChangeValue treats them as
                // internal. That way the soft-switch update does not prompt the user or send a
                // mode command back to the controller.
                this.ChangeValue<MajorFaultState>(this.MajorFaultStatusProp, newDisp.MajorFault, ConnectedController.Instance);
                this.ChangeValue<DisplayedMode>(this.ControllerModeProp, newDisp.ControllerMode, ConnectedController.Instance);
                this.ChangeValue<SoftSwitch>(this.SoftSwitchProp, newDisp.SoftSwitch, ConnectedController.Instance);
                this.ChangeValue<UserAction>(this.UserActionProp, newDisp.UserAction, ConnectedController.Instance);
                this.ChangeValue<bool>(this.IsBusyProp, newDisp.IsBusy, ConnectedController.Instance);

                this.CurrStateDisplay = newDisp;
            }

            // This runs even when the display is unchanged, because the online flag or RMD state
            // may have changed the action rules without changing what is shown.
            this.UpdateActionAvailability();
        }

        /// <summary>
        /// Sets internal data for the selected target difference -- live controller vs. simulator.
        /// Changes caused externally affect the presenter's properties but don't trigger the presenter to
        /// change the controller (or simulator).
        /// </summary>
        /// <param name="target">The chosen target.</param>
        private void SetTarget(ConfigSolutionsTarget target)
        {
            // Without a controller in DeviceInfo there is no catalog ID to show, so the target
            // change is ignored.
            if (DeviceInfo.Instance.Controller != null)
            {
                switch (target)
                {
                    case ConfigSolutionsTarget.LiveController:
                        this.ChangeValue<ConfigTarget>(this.ConfigTargetProp, ConfigTarget.Online, ConnectedController.Instance);
                        this.ChangeValue<string>(this.TargetNameProp, DeviceInfo.Instance.Controller.CatalogID, ConnectedController.Instance);
                        this.ToggleOnlineAction.IsAvailable = true;
                        break;
                    case ConfigSolutionsTarget.Simulator:
                        this.ChangeValue<ConfigTarget>(this.ConfigTargetProp, ConfigTarget.Simulator, ConnectedController.Instance);
                        this.ChangeValue<string>(this.TargetNameProp, PresentationAndUIRes.ConnectionConfigTargetSimulatorRangeValue, ConnectedController.Instance);
                        // Online toggling is disabled for the simulator and re-enabled when the
                        // live controller is the target again.
                        this.ToggleOnlineAction.IsAvailable = false;
                        break;
                    default:
                        throw new NotSupportedException("Unsupported target: " + target.ToString());
                }
            }
        }

        #region Execute action

        /// <summary>
        /// Show diagnose control.
        /// </summary>
        /// <param name="portType">Indicate open which diagnose control.</param>
        private void ShowDiagnoseControl(DiagnosePortType portType)
        {
            // The selections are reset before showing the window, so it opens on the requested
            // port type rather than on a slot, module or protocol left over from earlier.
            CommonDiagnoseFunction.DiagnoseSelectedSlot = PPICDConstants.COMMSChannelID_INVALID;
            CommonDiagnoseFunction.DiagnoseSelectedPortType = portType;
            CommonDiagnoseFunction.ControllerDiagnosticSelectedModuleName = string.Empty;
            CommonDiagnoseFunction.EthernetSelectedProtocolType = EthernetProtocolType.None;

            ToolWindowPane diagnoseToolWindow = CCWBridgeManager.Instance.GetValue(
                CCWBridgeManagerConstants.DiagnoseToolWindow) as ToolWindowPane;
            if (diagnoseToolWindow != null)
            {
                IVsWindowFrame frame = (IVsWindowFrame)diagnoseToolWindow.Frame;
                // The frame is hidden and then shown again so that an already-open window is
                // brought forward and picks up the new selection.
                frame.Hide();
                ErrorHandler.ThrowOnFailure(frame.Show());
            }
        }

        #endregion
        #endregion Helper functions for monitoring
    }
}
