using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.RunModeDownload;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.MotionHSC
{
    /// <summary>
    /// View Model for Motion PTO Axis Status Monitor View and FB Axis Status Monitor view 
    /// </summary>
    public class MotionPTOFBAxisStatusMonitorViewModel : MotionConfigViewModel
    {       
        #region field

        /// <summary>
        /// instance of  Axis Status Monitor View Model
        /// </summary>
        private readonly MotionFBAxisStatusMonitorViewModel fBAxisStatusMonitorViewModel_;

        /// <summary>
        /// monitored PTOaxis
        /// </summary>
        private CIPMotion.Axis monitoredPtoAxis_;

        //monitored FBaxis

        private FBAxis monitoredFBAxis_;

        /// <summary>
        /// instance of monotiro PTO View Model
        /// </summary>
        private readonly MotionAxisStatusMonitorViewModel ptoAxisStatusMonitorViewModel_;

        /// <summary>
        /// Axis monitor tool window shown.
        /// </summary>
        private bool isToolWindowVisible_;

        /// <summary>
        /// Axis monitor tool window closing.
        /// </summary>
        private bool isToolWindowClosing_;
        #endregion

        /// <summary>
        /// Initializes a new instance of the MotionPTOFBAxisStatusMonitorViewModel class.
        /// </summary>
        public MotionPTOFBAxisStatusMonitorViewModel()
        {
            // The FB child is created and linked before the PTO child; InitializeAxis below relies
            // on both existing and fills AxisList with FB names first, then PTO names.
            fBAxisStatusMonitorViewModel_ = new MotionFBAxisStatusMonitorViewModel();
            
            //set association between FB and PTO axisstatusmonitor view
            fBAxisStatusMonitorViewModel_.SetMotionPTOFBAxisStatusMonitorViewModel(this);

            ptoAxisStatusMonitorViewModel_ = new MotionAxisStatusMonitorViewModel();
            ptoAxisStatusMonitorViewModel_.SetMotionPTOFBAxisStatusMonitorViewModel(this);

            // AxisList must exist before InitializeAxis, which skips all work when the list is
            // null.
            AxisList = new ObservableCollection<string>();

            InitializeAxis();

            if (DeviceInfoInstance != null)
            {
                // These handlers are removed again in CleanUp; subscribing without cleaning up
                // keeps this instance reachable from the device info.
                DeviceInfoInstance.ConfigurationRefreshing += DeviceInfoConfigurationRefreshing;
                DeviceInfoInstance.ConfigurationRefreshed += DeviceInfoConfigurationRefreshed;
            }
        }  

        #region property
        
        /// <summary>
        /// Gets list of Axis names.
        /// </summary>
        public ObservableCollection<string> AxisList { get; private set; }
        /// <summary>
        /// Gets instance of FB View Model.
        /// </summary>
        public MotionFBAxisStatusMonitorViewModel FBAxisStatusMonitorViewModel
        {
            get { return fBAxisStatusMonitorViewModel_; }
        }

        /// <summary>
        /// Gets instance of PTO View Model.
        /// </summary>
        public MotionAxisStatusMonitorViewModel PtoAxisStatusMonitorViewModel
        {
            get { return ptoAxisStatusMonitorViewModel_; }
        }

        /// <summary>
        /// Gets or Sets false while PTO monitored selected, true while FB monitored selected
        /// </summary>
        public bool IsFBMonitored
        {
            get;
            set;
        }

        /// <summary>
        /// Gets state of an axis.
        /// </summary>
        public MotionControl AxisState
        {
            get
            { 
                // Delegates to whichever child matches IsFBMonitored; the flag is set by the
                // AxisMonitorSelection setter.
                if (!IsFBMonitored)
                    return PtoAxisStatusMonitorViewModel.AxisState;
                return FBAxisStatusMonitorViewModel.AxisState;
            }
        }
       
        /// <summary>
        /// Gets the axis selection index based on the selected axis.
        /// </summary>
        public int AxisMonitorSelection
        {
            get
            {
                // PTO wins if both are set, but the setter always clears the other field, so at
                // most one is non-null.
                if (monitoredPtoAxis_ != null)
                {
                    // Yields -1 if the name has dropped out of AxisList, such as after a refresh
                    // that removed the axis.
                    return AxisList.IndexOf(monitoredPtoAxis_.Name);
                }
                else if (monitoredFBAxis_ != null)
                {
                    return AxisList.IndexOf(monitoredFBAxis_.Name);

                }
                return -1;
            }
            set
            {
                // An empty list ignores any index, including -1 from RestoreAxisMonitorSelection;
                // a non-empty list with -1 or an index past the end would throw on
                // AxisList[value].
                if (AxisList.Count == 0)
                {
                    return;
                }

                //check motionptoaxisstatusmonitor, whether it contains selected axis
                int index = ptoAxisStatusMonitorViewModel_.AxisList.IndexOf(AxisList[value]); 

                // The PTO list is searched first, so a name present in both lists is treated as a
                // PTO axis.
                if (index > -1)
                {
                    IsFBMonitored = false;
                    //set ptoaxis to selected axis
                    ptoAxisStatusMonitorViewModel_.AxisMonitorSelection = index;
                    monitoredPtoAxis_ = ptoAxisStatusMonitorViewModel_.MonitoredAxis; 
                    monitoredFBAxis_ = null;
                    
                    // Auto update runs only while the window is shown and the controller is in
                    // debug mode; IsFBMonitored must be set before this line because the
                    // IsAutoUpdating setter reads it.
                    IsAutoUpdating = isToolWindowVisible_ && IsDebugMode;                    
                    Refresh();
                }
                else
                {
                    // selected axis belongs to FB, call FBAxis status monitor view
                    index = fBAxisStatusMonitorViewModel_.FBAxisList.IndexOf(AxisList[value]); 

                    if (index > -1)
                    {
                        IsFBMonitored = true;
                        //set FBaxis to selected axis
                        fBAxisStatusMonitorViewModel_.AxisMonitorSelection = index; 
                        monitoredFBAxis_ = fBAxisStatusMonitorViewModel_.MonitoredFBAxis; 
                        IsAutoUpdating = isToolWindowVisible_ && IsDebugMode;
                        monitoredPtoAxis_ = null;
                        Refresh();
                    }
                }
                // Only a name found in one of the child lists is remembered; if neither list has
                // it, the previous remembered name stays and the monitored axes are unchanged.
                if (index > -1)
                {
                    CommonDiagnoseFunction.AxisMonitorSelectedAxisName = AxisList[value];
                }
            }
        }

        /// <summary>
        /// Gets sense of movement of an axis.
        /// </summary>
        public string AxisMovement
        {
            get
            {
                if (!IsFBMonitored)
                return PtoAxisStatusMonitorViewModel.AxisMovement;
                return FBAxisStatusMonitorViewModel.AxisMovement;
            }
        }

        /// <summary>
        /// Gets Axis error description.
        /// </summary>
        public string AxisErrorDescription
        {
            get
            {                  
                if (!IsFBMonitored)
                return PtoAxisStatusMonitorViewModel.AxisErrorDescription;
                return FBAxisStatusMonitorViewModel.AxisErrorDescription;
            }
        }

        /// <summary>
        /// Gets whether the PTO axis is auto updating.
        /// </summary>       
        public bool IsPTOAixsAutoUpdating
        {
            //For PTO Axis visibility
            get
            {
                // Exactly one of this and IsFBAixsAutoUpdating can be true, which lets the view
                // show one axis panel at a time.
                return !IsFBMonitored && IsAutoUpdating;
            }
        }

        public bool IsFBAixsAutoUpdating
        {
            //For FB Axis visibility
            get
            {
                return IsFBMonitored && IsAutoUpdating;
            }
        }

        /// <summary>
        /// Gets true or false enable or disable auto update of an axis monitor.
        /// </summary>
        public bool IsAutoUpdating
        {
            get
            {
                if (!IsFBMonitored)
                {
                    return PtoAxisStatusMonitorViewModel.IsAutoUpdating;
                }
                return FBAxisStatusMonitorViewModel.IsAutoUpdating;
            }

            set
            {
                // Turning off always stops both children, regardless of which axis is monitored.
                if (!value)
                {
                    if (FBAxisStatusMonitorViewModel != null)
                    {
                        //PTO disabled and FB disabled
                        FBAxisStatusMonitorViewModel.IsAutoUpdating = false;
                    }

                    if (PtoAxisStatusMonitorViewModel != null)
                    {
                        //both pto and FB disabled.
                        PtoAxisStatusMonitorViewModel.IsAutoUpdating = false;
                    }
                }
                else
                {
                    // Turning on starts only the child matching IsFBMonitored and stops the other,
                    // so both never poll at once.
                    if (FBAxisStatusMonitorViewModel != null)
                    {
                        //FB monitor enabled, FB axis monitored
                        FBAxisStatusMonitorViewModel.IsAutoUpdating = IsFBMonitored;
                    }

                    if (PtoAxisStatusMonitorViewModel != null)
                    {
                        //PTO monitor enabled, PTO axis monitored
                        PtoAxisStatusMonitorViewModel.IsAutoUpdating = !IsFBMonitored;
                    }
                }
            }
        }

        /// <summary>
        /// Gets minimum height of a row of Axis status monitor.
        /// </summary>
        public int AxisHomedMinHeight
        {
            get
            {
                if (!IsFBMonitored)
                {
                    // FB rows collapse the homed row to zero height; PTO rows keep a 30 high row.
                    return 30;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// called when diag window visible state is changed, auto update axis monitor according to isvisible
        /// </summary>
        /// <param name="isVisible">flag indicate it for visible, </param>
        public void OnVisibilityChanged(bool isVisible)
        {    
            isToolWindowVisible_ = isVisible;
            // Restoring the selection first makes AxisMonitorSelection valid before it is tested
            // for auto update below.
            if (isVisible)
            {
                RestoreAxisMonitorSelection();
            }
            
            // A hidden window, non-debug mode or no selected axis (-1) all stop auto update.
            IsAutoUpdating = isToolWindowVisible_ && IsDebugMode && (AxisMonitorSelection > -1);
        }

        #endregion

        #region override method

        /// <summary>
        /// Unsubscribe from device info events when close config UX.
        /// </summary>
        public override void CleanUp()
        {
            try
            {
                // Unsubscribe in try so base.CleanUp still runs if removal throws.
                if (DeviceInfoInstance != null)
                {
                    DeviceInfoInstance.ConfigurationRefreshing -= DeviceInfoConfigurationRefreshing;
                    DeviceInfoInstance.ConfigurationRefreshed -= DeviceInfoConfigurationRefreshed;
                }
            }
            finally
            {
                base.CleanUp();
            }
        }

        /// <summary>
        /// Notify the property is changed.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Callback on Debug mode changed.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            // Captured before the base call, which may change IsDebugMode, so the switch into
            // debug mode can be detected.
            bool lastIsDebugMode = IsDebugMode;
            base.OnDebugModeChanged(sender, e);
            // On entering debug mode the window closes if the device has no axis monitor, or if
            // every supported motion kind (PTO, feedback, or both) has no axes.
            if (!lastIsDebugMode && IsDebugMode && (!Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsAxisMonitorSupported ||
                (Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsMotionSupported && !Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsFeedbackMotionSupported && PtoAxisStatusMonitorViewModel.CipMotion.AssignedAxis.Count <= 0 ||
                (!Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsMotionSupported && Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsFeedbackMotionSupported && FBAxisStatusMonitorViewModel.CipFBMotion.ConfiguredFBAxis.Count <= 0 ||
                (Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsMotionSupported && Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsFeedbackMotionSupported && PtoAxisStatusMonitorViewModel.CipMotion.AssignedAxis.Count <= 0 && FBAxisStatusMonitorViewModel.CipFBMotion.ConfiguredFBAxis.Count <= 0)))))
            {
                CloseAxisMonitorToolWindow();
            }

            if (Micro800DeviceDetailsMetadata.SuperTDB.Instance.IsAxisMonitorSupported)
            {
                if (IsDebugMode)
                {
                    InitializeAxis();
                }
                else
                {
                    if (AxisList != null)
                    {
                        // Clearing is queued on the current dispatcher, so the lists still hold
                        // their items until the queued work runs.
                        Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                        {
                            AxisList.Clear();
                            PtoAxisStatusMonitorViewModel.AxisList.Clear();
                            FBAxisStatusMonitorViewModel.FBAxisList.Clear();
                        });
                    }
                    IsAutoUpdating = false;
                }
            }

            if (!IsDebugMode)
            {
                // Leaving debug mode allows the window to be closed again on the next entry into
                // debug mode.
                this.isToolWindowClosing_ = false;
            }

            // Recomputed last so it reflects the lists and mode set above.
            IsAutoUpdating = isToolWindowVisible_ && IsDebugMode && (AxisMonitorSelection > -1);
        }

        /// <summary>
        /// Function to close the Axismonitor windows if project changes from debug to run mode.
        /// </summary>
        private void CloseAxisMonitorToolWindow()
        {
            IVsWindowFrame toolWindowFrame = GetToolWindow();
            // isToolWindowClosing_ stops a second close from being queued before the first runs;
            // it is reset when debug mode ends.
            if ((toolWindowFrame != null) && !isToolWindowClosing_)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                {
                    // The close is deferred to the dispatcher rather than done during the debug
                    // mode change notification.
                    toolWindowFrame.CloseFrame(0x10100u);
                });
                isToolWindowClosing_ = true;
            }
        }

        /// <summary>
        /// To get the window frame of the Axis monitor
        /// </summary>
        /// <returns></returns>
        private IVsWindowFrame GetToolWindow()
        {
            // A missing or unregistered pane gives null and the close is skipped.
            var toolWindowPane = (ToolWindowPane)CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.MotionToolWindow);

            if (toolWindowPane == null)
            {
                return null;
            }

            return (IVsWindowFrame)toolWindowPane.Frame;
        }
        /// <summary>
        /// Refresh the data.
        /// </summary>
        internal void Refresh()
        {
            OnPropertyChanged("AxisMonitorSelection");
            OnPropertyChanged("AxisState");
            OnPropertyChanged("AxisHomed");
            OnPropertyChanged("AxisMovement");
            // Notifying UserPositionStatusUnit twice is harmless; bindings just reread it.
            OnPropertyChanged("UserPositionStatusUnit");
            OnPropertyChanged("CommandPosition");
            OnPropertyChanged("TargetPosition");
            OnPropertyChanged("CommandVelocity");
            OnPropertyChanged("TargetVelocity");
            OnPropertyChanged("IsAxisError");
            OnPropertyChanged("AxisErrorDescription");
            OnPropertyChanged("ActualPosition");
            OnPropertyChanged("UserPositionStatusUnit");
            OnPropertyChanged("ActualVelocity");
            OnPropertyChanged("IsPTOAixsAutoUpdating");
            OnPropertyChanged("IsFBAixsAutoUpdating");
            OnPropertyChanged("IsAutoUpdating");
            OnPropertyChanged("AxisHomedMinHeight");
        }
        #endregion

        #region private method
        /// <summary>
        /// Initialize the axis list with current device axis.
        /// </summary>
        private void InitializeAxis()
        {
            if (AxisList != null)
            {
                // Rebuilt from scratch: FB names first, then PTO names, so indexes in AxisList
                // differ from those in either child list.
                AxisList.Clear();

                if (fBAxisStatusMonitorViewModel_ != null)
                {
                    fBAxisStatusMonitorViewModel_.InitializeAxis();

                    if (fBAxisStatusMonitorViewModel_.FBAxisList != null)
                    {
                        foreach (var fbAxis in fBAxisStatusMonitorViewModel_.FBAxisList)
                        {
                            AxisList.Add(fbAxis);
                        }
                    }
                }

                if (ptoAxisStatusMonitorViewModel_ != null)
                {
                    ptoAxisStatusMonitorViewModel_.InitializeAxis();

                    if (ptoAxisStatusMonitorViewModel_.AxisList != null)
                    {
                        foreach (var axis in ptoAxisStatusMonitorViewModel_.AxisList)
                        {
                            AxisList.Add(axis);
                        }
                    }
                }
                // Reapplies the remembered axis name, or the first axis, so the selection survives
                // the rebuild.
                RestoreAxisMonitorSelection();
            }
        }

        /// <summary>
        /// Call back on device info configures refreshing.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        private void DeviceInfoConfigurationRefreshing(object sender, EventArgs e)
        {
            ResetConfigObjects();
        }

        /// <summary>
        /// Call back on device info configures refreshed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arguments.</param>
        private void DeviceInfoConfigurationRefreshed(object sender, EventArgs e)
        {
            // Only rebuilt while online; offline the list keeps its old entries.
            if (IsOnline)
            {
                InitializeAxis();
            }
        }

        /// <summary>
        /// Reset the monitored axes and the config objects of both monitors.
        /// </summary>
        private void ResetConfigObjects()
        {
            // Cleared before the config reloads so no stale axis object is read while refreshing.
            monitoredPtoAxis_ = null;
            monitoredFBAxis_ = null;
            PtoAxisStatusMonitorViewModel.ResetConfigObjects();
            fBAxisStatusMonitorViewModel_.ResetConfigObjects();
        }

        /// <summary>
        /// Restore axis monitor selection on calling Diagnose Window or switching configurator mode.
        /// </summary>
        private void RestoreAxisMonitorSelection()
        {
            int selectedIndex = -1;
            string axisNameForJoint = CommonDiagnoseFunction.AxisMonitorSelectedAxisName;
            // No break, so if a name repeats the last match wins.
            for (int i = 0; i < AxisList.Count; i++)
            {
                if (axisNameForJoint != null && axisNameForJoint.Equals(AxisList[i]))
                {
                    selectedIndex = i;
                }
            }
            if (selectedIndex != -1)
            {
                AxisMonitorSelection = selectedIndex;
                return;
            }
            // Falls back to the first axis; -1 on an empty list is ignored by the setter.
            AxisMonitorSelection = (AxisList.Count > 0) ? 0 : -1;
        }
        #endregion
    }
}
