/*
 * Shows the live status of one feedback motion axis on a connected controller. The constructor
 * fills FBAxisList with the names of the axes configured in CipFBMotion, and the
 * AxisMonitorSelection setter picks one of them by index. Turning IsAutoUpdating on registers
 * UploadTransaction with the controller's scan manager, with this view model as its state. Each
 * scan calls UpdateFeedbackAxisStatus, which uploads a FeedbackMotionStatus, checks it against the
 * selected axis and its HSC module, stores or clears it, and calls Refresh. The display properties
 * all read FbMotionStatus, which falls back to a placeholder object whenever no valid status is
 * held.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Collections.ObjectModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.ScanManager;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.MotionHSC
{
    public class MotionFBAxisStatusMonitorViewModel : MotionFBAxisConfigViewModel
    {
        #region Lower layer components
        /// <summary>
        /// Selected axis, or null when nothing is selected; UpdateFeedbackAxisStatus reads its
        /// LogicalAxisId, SlotID and PhysicalId, and the selection paths that null it also switch
        /// auto update off.
        /// </summary>
        private FBAxis monitoringAxis_;
        private CIPFBMotion cipFBMotion_;
        /// <summary>
        /// Last accepted status; null means no valid status, and the FbMotionStatus getter then
        /// substitutes a placeholder.
        /// </summary>
        private FeedbackMotionStatus fbMotionStatus_;
        private bool isAutoUpdating_;
        /// <summary>
        /// Created on first use and then reused, so the instance removed from the scan manager is
        /// the same one that was added.
        /// </summary>
        private FeedbackAxisStatusUploadTransaction uploadTransaction_;
        /// <summary>
        /// Optional second view model whose Refresh is called each time this one refreshes.
        /// </summary>
        private MotionPTOFBAxisStatusMonitorViewModel motionPTOFBAxisStatusMonitorVm_;

        #endregion

        #region Constructor
        public MotionFBAxisStatusMonitorViewModel()
        {
            // The list must exist before InitializeAxis runs, because InitializeAxis does nothing
            // when the list is null.
            FBAxisList = new ObservableCollection<string>();

            InitializeAxis();
        }       
        #endregion

        #region Properties
        public ObservableCollection<string> FBAxisList { get; private set; }

        /// <summary>
        /// Motion axis status need to be shown. If no axis is chosen, the current monitored axis will be null.
        /// </summary>
        public int AxisMonitorSelection
        {
            get
            {
                if (monitoringAxis_ != null)
                {
                    // Position of the axis name in the list; IndexOf gives -1 if the name is no
                    // longer listed.
                    return FBAxisList.IndexOf(monitoringAxis_.Name);
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                UpdateMonitoredFBAxis(value);
            }
        }

        public FeedbackMotionStatus FbMotionStatus
        {
            get
            {
                if (fbMotionStatus_ == null)
                {
                    // Placeholder built with the minimum feedback instance id so bound properties
                    // read default values instead of failing on null.
                    fbMotionStatus_ = new FeedbackMotionStatus(PPICDConstants.MinFeedbackAxisInstanceId); // initial a dummy object
                }

                return fbMotionStatus_;
            }

            private set
            {
                fbMotionStatus_ = value;
            }
        }

        /// <summary>
        /// Auto update or only manual update.
        /// </summary>
        public bool IsAutoUpdating
        {
            get { return isAutoUpdating_; }
            set
            {
                // Only a real change registers or removes the scan item, so a repeated set cannot
                // add the transaction twice or raise a redundant notification.
                if (value != isAutoUpdating_)
                {
                    isAutoUpdating_ = value;
                    if (isAutoUpdating_)
                    {
                        // Polls at the slow scan rate; the immediate Refresh pushes the values
                        // already held without waiting for the first scan.
                        ConnectedControllerInstance.ScanManager.Add(ScanManager.SCAN_RATE_SLOW_CLOCK, UploadTransaction, this);
                        Refresh();
                    }
                    else
                    {
                        // Removes the same lazily created transaction that was added above.
                        ConnectedControllerInstance.ScanManager.Remove(UploadTransaction);
                    }
                    OnPropertyChanged("IsAutoUpdating");
                }
            }
        }

        public MotionControl AxisState
        {
            get { return FbMotionStatus.AxisState; }
        }

        /// <summary>
        /// The axis movement status string to be shown on GUI.
        /// </summary>
        public string AxisMovement
        {
            get
            {
                // The flags are checked in a fixed order: accelerating wins over decelerating,
                // which wins over constant velocity; with no flag set the axis is reported as not
                // moving.
                if (FbMotionStatus.AcceleratingFlag)
                {
                    return PresentationAndUIRes.MotionAxisStatus_AcceleratingFlag;
                }
                else if (FbMotionStatus.DeceleratingFlag)
                {
                    return PresentationAndUIRes.MotionAxisStatus_DeceleratingFlag;
                }
                else if (FbMotionStatus.ConstantVelocityFlag)
                {
                    return PresentationAndUIRes.MotionAxisStatus_ConstantVelocityFlag;
                }

                return PresentationAndUIRes.MotionAxisStatus_NotMovingFlag;
            }
        }

        /// <summary>
        /// Indication of axis has run into an error.
        /// </summary>
        public bool IsAxisError
        {
            get { return FbMotionStatus.AxisErrorFlag; }
        }

        /// <summary>
        /// The error description of the axis, coming from UDFB of Motion.
        /// </summary>
        public string AxisErrorDescription
        {
            get
            {
                // The error code is only translated while the error flag is set; the code is cast
                // to the motion error enum, OK maps to an empty string and any unlisted code to
                // the generic unknown-error text.
                if (IsAxisError)
                {
                    switch ((MotionFunctionBlockError)FbMotionStatus.ErrorId)
                    {
                        case MotionFunctionBlockError.MC_FB_ERR_OK:
                            return string.Empty;
                        case MotionFunctionBlockError.MC_FB_ERR_WRONG_STATE:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_WRONG_STATE;
                        case MotionFunctionBlockError.MC_FB_ERR_RANGE:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_RANGE;
                        case MotionFunctionBlockError.MC_FB_ERR_PARAM:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_PARAM;
                        case MotionFunctionBlockError.MC_FB_ERR_AXISNUM:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_AXISNUM;
                        case MotionFunctionBlockError.MC_FB_ERR_MECHAN:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_MECHAN;
                        case MotionFunctionBlockError.MC_FB_ERR_NOPOWER:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_NOPOWER;
                        case MotionFunctionBlockError.MC_FB_ERR_RESOURCE:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_RESOURCE;
                        case MotionFunctionBlockError.MC_FB_ERR_PROFILE:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_PROFILE;
                        case MotionFunctionBlockError.MC_FB_ERR_VELOCITY:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_VELOCITY;
                        case MotionFunctionBlockError.MC_FB_ERR_SOFT_LIMIT:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_SOFT_LIMIT;
                        case MotionFunctionBlockError.MC_FB_ERR_HARD_LIMIT:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_HARD_LIMIT;
                        case MotionFunctionBlockError.MC_FB_ERR_LOG_LIMIT:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_LOG_LIMIT;
                        case MotionFunctionBlockError.MC_FB_ERR_ENGINE:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_ENGINE;
                        case MotionFunctionBlockError.MC_FB_ERR_NOT_HOMED:
                            return PresentationAndUIRes.MotionError_MC_FB_ERR_NOT_HOMED;
                        case MotionFunctionBlockError.MC_FB_PARAM_MODIFIED:
                            return PresentationAndUIRes.MotionError_MC_FB_PARAM_MODIFIED;
                        default:
                            return PresentationAndUIRes.MotionError_UnknownError;
                    }
                }

                return string.Empty;
            }
        }

        public string UserPositionStatusUnit
        {
            get
            {
                if (monitoringAxis_ != null)
                {
                    return monitoringAxis_.UserPositionUnit;
                }

                // No selected axis means no unit to show.
                return null;
            }
        }

        public float ActualVelocity
        {
            get { return FbMotionStatus.ActualVelocity; }
        }

        public float ActualPosition
        {
            get { return FbMotionStatus.ActualPosition; }
        }

        private FeedbackAxisStatusUploadTransaction UploadTransaction
        {
            get
            {
                if (uploadTransaction_ == null)
                {
                    uploadTransaction_ = new FeedbackAxisStatusUploadTransaction();
                }
                return uploadTransaction_;
            }            
        }

        /// <summary>
        /// Subscribe this property to retrieve the CIPFBMotion
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Property subscribed via binding.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public CIPFBMotion CipFBMotion
        {
            get
            {
                if (cipFBMotion_ == null)
                {
                    cipFBMotion_ = DeviceInfoInstance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
                }

                return cipFBMotion_;
            }
        }

        /// <summary>
        /// Motion axis need to be shown. If no axis is chosen, the monitoring axis will be null.
        /// </summary>
        public FBAxis MonitoredFBAxis { get { return monitoringAxis_; } }

        #endregion

        #region Public API
        internal void ResetConfigObjects()
        {
            // Dropping the cached objects makes the next access fetch CipFBMotion again from
            // DeviceInfoInstance and build a fresh placeholder status; the selected axis is kept.
            fbMotionStatus_ = null;
            cipFBMotion_ = null;
        }
        #endregion

        #region Private Implementation

        /// <summary>
        /// Convert the logical axis ID to class 29 instance ID.
        /// </summary>
        /// <param name="logicalAxisId">The logical axis ID to be converted.</param>
        /// <returns></returns>
        private ushort GetFeedbackAxisInstanceId(ushort logicalAxisId)
        {
            // Offsets the logical id from the first feedback logical id onto the first feedback
            // instance id: the minimum logical id maps to MinFeedbackAxisInstanceId, and each id
            // above it adds one.
            ushort feedbackFixedAxisIndex = (ushort)(logicalAxisId - PPICDConstants.MinFeedbackAxisLogicalId);
            ushort instanceId = (ushort)(PPICDConstants.MinFeedbackAxisInstanceId + feedbackFixedAxisIndex);

            return instanceId;
        }

        internal void InitializeAxis()
        {
            if (this.FBAxisList != null)
            {
                // The list is rebuilt from scratch; when CipFBMotion cannot be found it is left
                // empty.
                this.FBAxisList.Clear();
                if (CipFBMotion == null)
                    return;

                foreach (FBAxis axis in CipFBMotion.ConfiguredFBAxis)
                {
                    this.FBAxisList.Add(axis.Name);
                }
            }
        }

        internal void SetMotionPTOFBAxisStatusMonitorViewModel(MotionPTOFBAxisStatusMonitorViewModel vm)
        {
            motionPTOFBAxisStatusMonitorVm_ = vm;
        }

        private void UpdateMonitoredFBAxis(int index)
        {
            // Any negative index counts as no selection.
            if (index <= -1)
            {
                monitoringAxis_ = null;       // No axis is selected in the list.
                IsAutoUpdating = false;      // Whatever is selected, please stop auto refreshing.
            }
            else
            {
                // The axis is looked up by the name shown at that index, so the list and
                // CipFBMotion must agree on names.
                FBAxis axis = CipFBMotion.GetConfiguredAxis(FBAxisList[index]);
                if (axis == null)
                {
                    Logger.Error("Null Feedback Axis should not be monitored!");
                    monitoringAxis_ = null;
                    IsAutoUpdating = false;
                    return;
                }
                monitoringAxis_ = axis;
                // Keeps the held status object tagged with the selected axis; if none is held, the
                // getter first creates the placeholder and the id is set on that.
                FbMotionStatus.AxisId = monitoringAxis_.LogicalAxisId;
            }
        }

        private void UpdateFeedbackAxisStatus()
        {
            // While offline, the status shown stays as it is and no refresh is raised.
            if (!IsOnline)      // Must be online to upload feedback axis status
            {
                return;
            }
            // Uploads into a temporary object so the status on screen is only replaced after every
            // check below passes.
            FeedbackMotionStatus fbMotionStatusTemp = new FeedbackMotionStatus(GetFeedbackAxisInstanceId(monitoringAxis_.LogicalAxisId));
            // Slot numbers start at 1, the module array at 0: slot 1 becomes index 0.
            ushort motionSlotIndex = (ushort)(monitoringAxis_.SlotID - 1);     // convert slot to 0 based number
            // Checks short-circuit in order: the upload must succeed, the uploaded axis id must
            // equal the configured physical id, and only then is the module list uploaded for the
            // HSC check.
            if (!DeviceInfo.AdHocUploadCIPObject(fbMotionStatusTemp)  // upload successfully
                || fbMotionStatusTemp.AxisId != this.monitoringAxis_.PhysicalId.ID  // axis id matches 
                || !IsPhysicalHSCModuleExist(motionSlotIndex))      // modules can support a physical axis                
			{
                // Clearing the status makes the getter return a fresh placeholder, so the GUI
                // falls back to default values instead of showing stale readings.
                FbMotionStatus = null;
                Refresh();
                return;
            }
            FbMotionStatus = fbMotionStatusTemp;
            Refresh();

        }

        private bool IsPhysicalHSCModuleExist(ushort slot)
        {
            // Get configured modules
            UPAutoConfig upConfig = new UPAutoConfig((ushort)SuperTDB.Instance.NumUPM);  // This object represent all configured modules
            if (!DeviceInfo.AdHocUploadCIPObject(upConfig))
            {
                return false;
            }
            // A failed or empty module table, or an empty slot, means no physical axis can be
            // there.
            if (upConfig.Modules == null || upConfig.Modules[slot] == null)
            {
                return false;
            }
            // The module in that slot must be an HSC module for the axis to count as present.
            return PPICDConstants.IsUPHSC(upConfig.Modules[slot].ModuleID);
        }

        /// <summary>
        /// Raises the position, velocity, unit, movement, error and state properties.
        /// </summary>
        private void Refresh()
        {
            OnPropertyChanged("UserPositionStatusUnit");
            OnPropertyChanged("ActualPosition");
            OnPropertyChanged("ActualVelocity");
            OnPropertyChanged("AxisMovement");
            OnPropertyChanged("IsAxisError");
            OnPropertyChanged("AxisErrorDescription");
            OnPropertyChanged("AxisState");
            // Keeps the linked view model's display in step with each status update from this one.
            if (motionPTOFBAxisStatusMonitorVm_ != null)
            {
                motionPTOFBAxisStatusMonitorVm_.Refresh();
            }
        }
        #endregion

        #region internal class
        private class FeedbackAxisStatusUploadTransaction : ScanItemTransaction
        {
            public override void Execute(object state)
            {
                // The state is the object given when the transaction was registered; anything that
                // is not this view model type is ignored.
                MotionFBAxisStatusMonitorViewModel vm = state as MotionFBAxisStatusMonitorViewModel;
                if (vm != null)
                {
                    vm.UpdateFeedbackAxisStatus();
                }
            }

            public override string Name
            {
                get
                {
                    // Reports the nested class's own type name.
                    return this.GetType().Name;
                }
            } 
        }
        #endregion
    }
}
