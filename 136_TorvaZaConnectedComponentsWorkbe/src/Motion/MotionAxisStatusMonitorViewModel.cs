/*
 * Monitors the live motion status of one axis, chosen from the axes assigned in the controller's
 * CIPMotion object. InitializeAxis fills AxisList with the assigned axis names and selects the
 * first one, which passes through AxisMonitorSelection into UpdateMonitoredAxis to store that
 * axis. While IsAutoUpdating is on, a transaction registered with the controller's ScanManager
 * calls UpdateCipMotionStatusObject at the slow scan rate. Each successful upload replaces the
 * cached CIPMotionStatus, and Refresh then raises the status notices. Every status getter reads
 * that cached object, which starts as a new status object for instance M_AXIS_0 until an upload
 * succeeds.
 */
#region Using Directives

using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.MotionHSC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;
using SELDALOR.Micro800.Motion;
using SELDALOR.ScanManager;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;



#endregion Using Directives

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public sealed class MotionAxisStatusMonitorViewModel : MotionConfigViewModel
    {
        #region Private fields
        /// <summary>
        /// Optional paired view model that Refresh also refreshes. It stays null until
        /// SetMotionPTOFBAxisStatusMonitorViewModel is called.
        /// </summary>
        MotionPTOFBAxisStatusMonitorViewModel motionPTOFBAxisStatusMonitorVm_;

        CIPMotionStatus cipMotionStatus;
        /// <summary>
        /// Created lazily for instance M_AXIS_0 and replaced by each successful upload. After
        /// ResetConfigObjects clears it, the next read builds a fresh one.
        /// </summary>
        private CIPMotionStatus CIPMotionStatus
        {
            get
            {
                if (this.cipMotionStatus == null)
                {
                    cipMotionStatus = new CIPMotionStatus(Convert.ToUInt16(MotionAxisStatusInstanceID.M_AXIS_0));
                }
                return cipMotionStatus;
            }
            set { this.cipMotionStatus = value; }

        }
        CIPMotion cipMotion;
        /// <summary>
        /// Looked up once from DeviceInfoInstance by its GUID and then cached. It stays null when
        /// no such object is found, and in that case InitializeAxis leaves AxisList empty.
        /// </summary>
        public CIPMotion CipMotion
        {
            get
            {
                if (cipMotion == null)
                {
                    cipMotion = DeviceInfoInstance.FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
                }
                return cipMotion;
            }

        }

        /// <summary>
        /// Null when no axis is selected, either from a negative selection index or before
        /// InitializeAxis finds an axis.
        /// </summary>
        private CIPMotion.Axis monitoredAxis_;
        #endregion Private fields

        #region Constructor
        public MotionAxisStatusMonitorViewModel()
        {
            // AxisList must exist before InitializeAxis runs, because InitializeAxis does nothing
            // when the list is null.
            AxisList = new ObservableCollection<string>();
            InitializeAxis();
        }
        #endregion Constructor

        #region Properties

        public ObservableCollection<string> AxisList { get; private set; }

        public CIPMotion.Axis MonitoredAxis
        {
            get
            {
                return monitoredAxis_;
            }
        }

        /// <summary>
        /// The getter finds the monitored axis's name in AxisList, giving -1 when no axis is
        /// monitored or the name is absent. The setter raises no change notice of its own.
        /// </summary>
        public int AxisMonitorSelection
        {
            get
            {
                if (monitoredAxis_ != null)
                {
                    return AxisList.IndexOf(monitoredAxis_.Name);
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                UpdateMonitoredAxis(value);
            }
        }

        public MotionControl AxisState
        {
            get
            {
                return CIPMotionStatus.AxisState;
            }
        }

        public bool AxisHomed
        {
            get
            {
                return CIPMotionStatus.AxisHomedStatus;
            }
        }

        public string AxisMovement        
        {
            get
            {
                // The flags are checked in a fixed order, so accelerating wins over decelerating,
                // which wins over constant velocity. With no flag set, the axis is reported as not
                // moving.
                if (CIPMotionStatus.AcceleratingFlag)
                {
                    return PresentationAndUIRes.MotionAxisStatus_AcceleratingFlag;
                }
                else if (CIPMotionStatus.DeceleratingFlag)
                {
                    return PresentationAndUIRes.MotionAxisStatus_DeceleratingFlag;
                }
                else if (CIPMotionStatus.ConstantVelocityFlag)
                {
                    return PresentationAndUIRes.MotionAxisStatus_ConstantVelocityFlag;
                }
                else
                {
                    return PresentationAndUIRes.MotionAxisStatus_NotMovingFlag;
                }
            }
        }

        public string UserPositionStatusUnit
        {
            get
            {
                // Taken from the monitored axis's configuration rather than the uploaded status;
                // null when no axis is selected.
                if (monitoredAxis_ != null)
                {
                    return monitoredAxis_.Pto.UserPositionUnit;
                }
                return null;
            }
        }

        public float CommandPosition
        {
            get
            {
                return CIPMotionStatus.CommandedPositionValue;
            }
        }

        public float TargetPosition
        {
            get
            {
                return CIPMotionStatus.TargetPositionValue;
            }
        }

        public float CommandVelocity
        {
            get
            {
                return CIPMotionStatus.CommandedVelocity;
            }
        }
        
        public float TargetVelocity
        {
            get
            {
                return CIPMotionStatus.TargetVelocity;
            }
        }
        
        public bool IsAxisError
        {
            get
            {
                return CIPMotionStatus.AxisErrorFlag;
            }
        }

        public string AxisErrorDescription
        {
            get
            {
                // A description is given only while the error flag is set. The ErrorID is cast to
                // MotionFunctionBlockError, and any value outside the listed cases falls to the
                // unknown-error text.
                if (IsAxisError)
                {
                    switch ((MotionFunctionBlockError)CIPMotionStatus.ErrorID)
                    {
                        case MotionFunctionBlockError.Mc_FB_ERR_NONE: return string.Empty;
                        case MotionFunctionBlockError.Mc_FB_ERR_WRONG_STATE: return PresentationAndUIRes.MotionError_MC_FB_ERR_WRONG_STATE;
                        case MotionFunctionBlockError.Mc_FB_ERR_RANGE: return PresentationAndUIRes.MotionError_MC_FB_ERR_RANGE;
                        case MotionFunctionBlockError.Mc_FB_ERR_PARAM: return PresentationAndUIRes.MotionError_MC_FB_ERR_PARAM;
                        case MotionFunctionBlockError.Mc_FB_ERR_AXISNUM: return PresentationAndUIRes.MotionError_MC_FB_ERR_AXISNUM;
                        case MotionFunctionBlockError.Mc_FB_ERR_MECHAN: return PresentationAndUIRes.MotionError_MC_FB_ERR_MECHAN;
                        case MotionFunctionBlockError.Mc_FB_ERR_NOPOWER: return PresentationAndUIRes.MotionError_MC_FB_ERR_NOPOWER;
                        case MotionFunctionBlockError.Mc_FB_ERR_RESOURCE: return PresentationAndUIRes.MotionError_MC_FB_ERR_RESOURCE;
                        case MotionFunctionBlockError.Mc_FB_ERR_PROFILE: return PresentationAndUIRes.MotionError_MC_FB_ERR_PROFILE;
                        case MotionFunctionBlockError.Mc_FB_ERR_VELOCITY: return PresentationAndUIRes.MotionError_MC_FB_ERR_VELOCITY;
                        case MotionFunctionBlockError.Mc_FB_ERR_SOFT_LIMIT: return PresentationAndUIRes.MotionError_MC_FB_ERR_SOFT_LIMIT;
                        case MotionFunctionBlockError.Mc_FB_ERR_HARD_LIMIT: return PresentationAndUIRes.MotionError_MC_FB_ERR_HARD_LIMIT;
                        case MotionFunctionBlockError.Mc_FB_ERR_LOG_LIMIT: return PresentationAndUIRes.MotionError_MC_FB_ERR_LOG_LIMIT;
                        case MotionFunctionBlockError.Mc_FB_ERR_ENGINE: return PresentationAndUIRes.MotionError_MC_FB_ERR_ENGINE;
                        case MotionFunctionBlockError.Mc_FB_ERR_NOT_HOMED: return PresentationAndUIRes.MotionError_MC_FB_ERR_NOT_HOMED;
                        case MotionFunctionBlockError.Mc_FB_PARAM_MODIFIED: return PresentationAndUIRes.MotionError_MC_FB_PARAM_MODIFIED;
                        default: return PresentationAndUIRes.MotionError_UnknownError;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion Properties

        #region Methods
        internal void SetMotionPTOFBAxisStatusMonitorViewModel(MotionPTOFBAxisStatusMonitorViewModel vm)
        {
            this.motionPTOFBAxisStatusMonitorVm_ = vm;
        }
        /// <summary>
        /// Raises change notices only for the values that UpdateCipMotionStatusObject replaces.
        /// AxisState, AxisMovement and the error properties are raised here as well.
        /// </summary>
        private void Refresh()
        {
            OnPropertyChanged("UserPositionStatusUnit");
            OnPropertyChanged("CommandPosition");
            OnPropertyChanged("TargetPosition");
            OnPropertyChanged("CommandVelocity");
            OnPropertyChanged("TargetVelocity");
            OnPropertyChanged("AxisHomed");
            OnPropertyChanged("AxisState");
            OnPropertyChanged("AxisMovement");
            OnPropertyChanged("IsAxisError");
            OnPropertyChanged("AxisErrorDescription");

            // The paired view model is refreshed after this one's notices, and only if one was
            // attached.
            if (motionPTOFBAxisStatusMonitorVm_ != null)
            {
                motionPTOFBAxisStatusMonitorVm_.Refresh();
            }
        }

        protected override void NotifyPTOPropertiesChanged()
        {
        }
        #endregion Methods


        #region ScanModel
        public void UpdateCipMotionStatusObject()
        {
            // Needs a monitored axis, because it reads monitoredAxis_.LogicalAxisId. The new
            // status object targets the instance that GetAxisInstanceID derives from that ID.
            CIPMotionStatus temp = new CIPMotionStatus(GetAxisInstanceID(monitoredAxis_.LogicalAxisId));
            // The cache is replaced only when the controller is online and the upload succeeds.
            // Otherwise the previous values stay in place and no notices are raised.
            if (IsOnline && Micro800DeviceDetailsDataModel.DeviceInfo.AdHocUploadCIPObject(temp))
            {
                CIPMotionStatus = temp;
                Refresh();
            }
        }

        private bool isAutoUpdating = false;
        public bool IsAutoUpdating
        {
            get { return isAutoUpdating; }
            set
            {
                if (value != isAutoUpdating)
                {
                    isAutoUpdating = value;
                    // The transaction is added with this view model as its argument, which Execute
                    // later casts back.
                    if (isAutoUpdating)
                    {
                        //Add Upload Transaction to the scanning group if it is not yet there.
                        ConnectedControllerInstance.ScanManager.Add(ScanManager.SCAN_RATE_SLOW_CLOCK, UploadTransaction, this);
                    }
                    else
                    {
                        // Removal passes the same lazily created transaction instance that was
                        // added, which is how the scan manager can match it.
                        ConnectedControllerInstance.ScanManager.Remove(UploadTransaction);
                    }
                    OnPropertyChanged("IsAutoUpdating");
                }
            }
        }

        MotionStatusUploadTransaction uploadTransaction;
        /// <summary>
        /// One instance is created on first use and reused for every Add and Remove.
        /// </summary>
        private MotionStatusUploadTransaction UploadTransaction
        {
            get
            {
                if (uploadTransaction == null)
                {
                    uploadTransaction = new MotionStatusUploadTransaction();
                }
                return uploadTransaction;
            }
        }

        /// <summary>
        /// Unreference Motion Status Object
        /// </summary>
        internal void ResetConfigObjects()
        {
            // Clearing these forces both lazy getters to rebuild on their next read.
            // monitoredAxis_ and AxisList are left as they are.
            cipMotionStatus = null;
            cipMotion = null;
        }
        private class MotionStatusUploadTransaction : ScanItemTransaction
        {
            public override string Name
            {
                get { return this.GetType().Name; }
            }

            /// <summary>
            /// obj is the argument given to ScanManager.Add. Anything that is not this view model
            /// type is ignored.
            /// </summary>
            public override void Execute(object obj)
            {
                MotionAxisStatusMonitorViewModel motionAxisStatusMonitorViewModel = obj as MotionAxisStatusMonitorViewModel;
                if (motionAxisStatusMonitorViewModel != null)
                {
                    motionAxisStatusMonitorViewModel.UpdateCipMotionStatusObject();
                }
            }
        }

        #endregion ScanModel

        #region AxisMonitor Specific
        internal void InitializeAxis()
        {
            if (AxisList != null)
            {
                // The list is cleared first, so calling this again replaces the names instead of
                // appending duplicates.
                AxisList.Clear();
                
                if (CipMotion == null)
                {
                    return;
                }

                foreach (CIPMotion.Axis axis in CipMotion.AssignedAxis)
                {
                    AxisList.Add(axis.Name);
                }

                // Goes through the selection setter. With axes present, index 0 selects the first;
                // with an empty list, -1 clears the axis and turns auto-updating off.
                AxisMonitorSelection = AxisList.Count > 0 ? 0 : -1;
            }
        }

        private void UpdateMonitoredAxis(int index)
        {
            // Any negative index clears the selection and stops auto-updating. This keeps the scan
            // from calling UpdateCipMotionStatusObject without an axis.
            if(index <= -1)
            {
                monitoredAxis_ = null;
                IsAutoUpdating = false;
                return;
            }
            
            // The index must lie within AxisList; the axis is then looked up again in CipMotion by
            // its name.
            CIPMotion.Axis axis = CipMotion.GetConfiguredAxis(AxisList[index]);
            // A null or unassigned axis is only logged, and the previously monitored axis stays
            // selected.
            if (axis == null || axis.IsAxisUnAssigned)
            {
                Logger.Error("Null or unassigned Axis should not be monitored!");
            }
            else
            {
                monitoredAxis_ = axis;
                // Only the axis ID on the current cached status is updated here. The instance ID
                // is chosen later, when UpdateCipMotionStatusObject builds a new status object.
                CIPMotionStatus.AxisID = axis.LogicalAxisId;
            }
        }

        private ushort GetAxisInstanceID(ushort axisID)
        {
            // Maps logical IDs 0 to 3 onto M_AXIS_0 to M_AXIS_3. For example, ID 2 gives M_AXIS_2.
            switch (axisID)
            {
                case 0:
                    return Convert.ToUInt16((MotionAxisStatusInstanceID.M_AXIS_0));

                case 1:
                    return Convert.ToUInt16((MotionAxisStatusInstanceID.M_AXIS_1));

                case 2:
                    return Convert.ToUInt16((MotionAxisStatusInstanceID.M_AXIS_2));

                case 3:
                    return Convert.ToUInt16((MotionAxisStatusInstanceID.M_AXIS_3));

                // Any other ID is logged and falls back to M_AXIS_0, so the upload still targets a
                // valid instance.
                default:
                    Logger.Error("Invalid logical axis ID for getting axis instance ID!");
                    return Convert.ToUInt16((MotionAxisStatusInstanceID.M_AXIS_0));
            }
        }
        #endregion AxisMonitor Specific
    }
}
