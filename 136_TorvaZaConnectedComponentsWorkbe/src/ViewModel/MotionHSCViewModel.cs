/*
 * Presents one high-speed counter slot's motion settings and keeps that slot's feedback axis in
 * line with the counter's working mode. A constructor or UpdateConfigObjects picks the HSC entry
 * whose SlotID matches the slot from the motion HSC application object. UpdateAxisStatus then
 * looks up the feedback axis for the same slot, asks the shared MotionConfigPresenter to remove or
 * create an axis according to the mode, looks the axis up again and raises change notifications.
 * Both lookups get the device info through GetDeviceInfo.
 */
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Micro800CommunicationWrapper;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public class MotionHSCViewModel : CCWViewModelBase
    {
        #region Constructors

        public MotionHSCViewModel()
        {
        }

        public MotionHSCViewModel(int slot)
        {
            UpdateConfigObjects(slot);
            SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="slot">slot of the HSC</param>
        /// <param name="deviceInfo">deviceInfo</param>
        /// <param name="connectedController">Instance of ConnectedController</param> 
        public MotionHSCViewModel(int slot, IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            // Must be set before UpdateConfigObjects, because MotHscFile reads the device info
            // through GetDeviceInfo; the as-cast leaves it null when deviceInfo is not a
            // DeviceInfo.
            DeviceInfoInstance = deviceInfo as DeviceInfo;
            UpdateConfigObjects(slot);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets and sets the current HSC configuration info instance
        /// </summary>
        public MotionHSCInfo CurrentHscInfo { get; set; }

        /// <summary>
        /// Get and sets the feedback axis object associated with current HSC 
        /// </summary>
        public FBAxis CurrentFeedbackAxis
        {
            get;
            set;
        }

        public eMotionHscMode WorkingMode
        {
            get
            {
                // Needs CurrentHscInfo, which is null when no HSC entry matched the slot.
                return this.CurrentHscInfo.MotionHSCApplicationMode;
            }
        }

        public string AssociateFBAxisName
        {
            get
            {
                if (this.CurrentFeedbackAxis != null)
                {
                    return this.CurrentFeedbackAxis.Name;
                }
                return string.Empty;
            }
        }

        public ushort LogicalFBAxisID
        {
            get
            {
                // Unlike AssociateFBAxisName this has no null check, so read it only while
                // CurrentFeedbackAxis is set.
                return this.CurrentFeedbackAxis.LogicalAxisId;
            }
        }

        #endregion

        private MotionHSCApplicationCIP motHscFile;

        public MotionHSCApplicationCIP MotHscFile
        {
            get
            {
                // A value given through the setter wins; otherwise the object is looked up again
                // on every read and is not cached.
                return this.motHscFile ?? GetDeviceInfo().FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
            }
            set
            {
                this.motHscFile = value;
            }
        }

        public void UpdateConfigObjects(int slot)
        {
            UpdateMotionHSCInfo(slot);
        }

        private void UpdateMotionHSCInfo(int slot)
        {
            // The monitor is switched off only around the lookup and is left enabled afterwards,
            // whatever its earlier state.
            SetEnableDirtyMonitor(false);
            if (this.MotHscFile != null)
            {
                // If MotHscFile is null the previous CurrentHscInfo stays; if no entry has this
                // SlotID it becomes null.
                this.CurrentHscInfo = MotHscFile.ConfiguredMotionHSC.FirstOrDefault(motHSC => motHSC.SlotID == slot);
            }
            SetEnableDirtyMonitor(true);            
        }

        private void UpdateFBAxis(int slot)
        {
            SetEnableDirtyMonitor(false);
            var cipFBMotion = GetDeviceInfo().FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
            if (cipFBMotion != null)
            {
                this.CurrentFeedbackAxis = cipFBMotion.ConfiguredFBAxis.FirstOrDefault(axis => axis.SlotID == slot);
            }
            SetEnableDirtyMonitor(true);
        }

        public void UpdateAxisStatus()
        {
            // Feedback axis IDs are one less than the slot: slot 3 maps to axis ID 2.
            ushort currentFBAxisID = (ushort)(this.CurrentHscInfo.SlotID - 1);
            this.UpdateFBAxis(this.CurrentHscInfo.SlotID);

            // Unconfigured and count-only modes must not keep a feedback axis, so an existing one
            // is removed.
            if (this.WorkingMode == eMotionHscMode.NoConfig || this.WorkingMode == eMotionHscMode.HSCCount)
            {
                if (this.CurrentFeedbackAxis != null)
                {
                    MotionConfigPresenter.Instance.RemoveFBAxis(currentFBAxisID);
                }
            }
            else if(this.WorkingMode == eMotionHscMode.FBAxis && this.CurrentFeedbackAxis == null)
            {
                // In FBAxis mode with no axis yet, one is created with an empty name, but only
                // when the HSC file reports room for another feedback axis.
                if (this.MotHscFile.CanAddFBAxis)
                {
                    MotionConfigPresenter.Instance.CreateFBAxis(currentFBAxisID, "");
                }
            }
            // Looks the axis up again so that CurrentFeedbackAxis and AssociateFBAxisName reflect
            // the removal or creation before the notifications below.
            this.UpdateFBAxis(this.CurrentHscInfo.SlotID);         

            this.NotifyPropertyChanged("IsFBAxisMode");
            this.NotifyPropertyChanged("IsHscCountMode");
            this.NotifyPropertyChanged("AssociateFBAxisName");
        }

        protected virtual bool IsMicro820()
        {
            return SuperTDB.Instance.IsMicro820;
        }

        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return this.DeviceInfoInstance;
        }
    }
}
