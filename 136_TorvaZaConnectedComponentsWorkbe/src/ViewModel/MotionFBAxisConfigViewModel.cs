/*
 * Shared base for the FB axis configuration tabs: each tab edits one FBAxis held in currentFBAxis.
 * SetFBAxis attaches the axis, subscribes to its PropertyChanged, and registers it with the static
 * FBAxisValidator. Validation errors for bound properties are then looked up through
 * FBAxisValidator by property name. CleanUp detaches the event handler so the axis no longer
 * refers back to a discarded view model.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    #region UsingDirectives

    using SELDALOR.Micro800.Motion;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using System.Linq;
    using System.ComponentModel;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

    #endregion

    public abstract class MotionFBAxisConfigViewModel : CCWViewModelBase
    {
        #region Instance Fields
        /// <summary>
        /// Most properties dereference this field without a null check, so SetFBAxis must run
        /// before any binding reads them.
        /// </summary>
        protected FBAxis currentFBAxis;
        #endregion

        #region base class methods/properties

        public override void CleanUp()
        {
            try
            {
                // Detaching in try with base.CleanUp in finally means the base cleanup runs even
                // if unsubscribing throws.
                if (currentFBAxis != null)
                {
                    currentFBAxis.PropertyChanged -= this.currentFBAxis_PropertyChanged;
                }
            }
            finally
            {
                base.CleanUp();
            }
        }

        #endregion        

        #region General Tab properties

        public string UserPositionUnit
        {
            get
            {
                return this.currentFBAxis.UserPositionUnit;
            }

            set
            {
                if (this.currentFBAxis.UserPositionUnit != value)
                {
                    this.currentFBAxis.UserPositionUnit = value;
                    // The view-model name is raised, which is also the key FBAxisValidator uses
                    // for the unit check.
                    this.OnPropertyChanged("UserPositionUnit");

                    //Notify TravelPerRevolution to revalidate motor load configurations
                    this.OnPropertyChanged("TravelPerRevolution");
                }
            }
        }

        /// <summary>
        /// Get a bool value to indicate whether FBAxis among this virtual axis pairing.
        /// </summary>
        public bool IsNotPaired
        {
            get
            {
                return !this.currentFBAxis.PairingFlag;
            }
        }

        /// <summary>
        /// Get Paired axis name
        /// </summary>
        public string PairedAxisName
        {
            get
            {
                // The axis list is searched on every read; an empty string covers both a missing
                // motion object and no matching axis.
                CIPMotion motionObj = GetDeviceInfo().FindObject<CIPMotion>(Micro800DeviceDetailsMetadata.SuperTDBConstants.GUID_CIPMotion);
                if (motionObj == null)
                {
                    return string.Empty;
                }

                CIPMotion.Axis axis = motionObj.ConfiguredAxis.FirstOrDefault<CIPMotion.Axis>((CIPMotion.Axis axis1) => { return axis1.LogicalAxisId == this.currentFBAxis.PairedPtoID; });
                if (axis == null)
                {
                    return string.Empty;
                }

                return axis.Name;
            }
        }

        /// <summary>
        /// Get paired axis logical id
        /// </summary>
        public ushort PairedAxisLogicalID
        {
            get
            {
                return this.currentFBAxis.PairedPtoID;
            }
        }

        #endregion

        #region Public Methods

        public void SetFBAxis(FBAxis axis)
        {
            // Dirty monitoring is off while the axis is swapped, so attaching a new axis does not
            // mark the configuration as changed.
            this.SetEnableDirtyMonitor(false);
            this.currentFBAxis = axis;
            // Removing the handler before adding it keeps a repeated SetFBAxis with the same axis
            // from subscribing twice.
            this.currentFBAxis.PropertyChanged -= this.currentFBAxis_PropertyChanged;
            this.currentFBAxis.PropertyChanged += this.currentFBAxis_PropertyChanged;
            // This also repoints the shared validator, so the most recently attached tab decides
            // which axis is validated for all tabs.
            FBAxisValidator.SetCurrentFBAxis(currentFBAxis);
            this.SetEnableDirtyMonitor(true);
        }

        #endregion

        #region Protected Methods

        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return this.DeviceInfoInstance;
        }

        protected override string GetValidationError(string propertyName)
        {
            // Validates against the axis registered in FBAxisValidator, not directly against this
            // instance's field.
            return FBAxisValidator.Validate(propertyName);
        }

        #endregion

        #region Event Handlers

        private void currentFBAxis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only EncoderType changes made on the model are forwarded to the view; other model
            // changes are not re-raised here.
            if ("EncoderType" == e.PropertyName)
            {
                this.OnPropertyChanged(e.PropertyName);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Unlike SetFBAxis, this replaces the field without touching event subscriptions, the
        /// validator registration or dirty monitoring.
        /// </summary>
        internal void SetCurrentFBAxis(FBAxis fbAxisValue)
        {
            currentFBAxis = fbAxisValue;
        }

        internal FBAxis GetCurrentFBAxis()
        {
            return this.currentFBAxis;
        }

        #endregion
    }
}
